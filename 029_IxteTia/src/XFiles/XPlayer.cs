/*
 * Runs a scripted XRunnable on a background thread while sending each of its steps to the main
 * window's dispatcher. RunXFile swaps in its own dispatcher exception handler, clears the
 * auto-answer queues, sends XPlayerCommand(true), starts a BackgroundWorker that builds an X for
 * the script and runs it, and blocks until RunWorkerCompleted fires. Script steps call Execute,
 * which runs the step on the dispatcher, waits while SetXBlocking holds the gate closed, waits for
 * the dispatcher to go idle and rethrows any exception the handler captured. The static MainWindow
 * must be set first, since both Execute and RunXFile use it directly.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Rennetor.Command;
using Rennetor.Util;
using IxteTia.Bridge;

namespace IxteTia.XFiles
{
    
    public class XPlayer
    {
        /// <summary>
        /// Used by every dispatcher call here; it is static and not assigned anywhere in this
        /// class.
        /// </summary>
        public static MainWindow MainWindow { get; set; }

        /// <summary>
        /// Set true in InitXFile and false at the end of ExitXFile, which RunXFile's finally block
        /// calls.
        /// </summary>
        public static bool XModality {
            get;
            private set;
        }

        /// <summary>
        /// blocked and waitHandle form a gate: while blocked is true the handle stays reset and
        /// WaitForIdle waits on it. blockCounter counts nested SetXBlocking(true) calls.
        /// </summary>
        static volatile bool blocked;
        static ManualResetEvent waitHandle = new ManualResetEvent(false);
        static volatile int blockCounter = 0;
    
        /// <summary>
        /// Nestable: each true adds one, each false removes one but never below zero, and the gate
        /// reopens only when the count returns to zero. Example: true, true, false leaves the count
        /// at 1 and still blocked; one more false brings it to 0, clears blocked and sets the
        /// handle. A false at count 0 changes nothing.
        /// </summary>
        public static void SetXBlocking(bool block)
        {
            bool wasBlocked = blocked;
            if (block)
            {
                blockCounter++;
            }
            else if (blockCounter > 0)
            {
                blockCounter--;
            }
            if (block && !wasBlocked)
            {
                blocked = true;
                waitHandle.Reset();
            }
            if (!block && wasBlocked && blockCounter == 0)
            {
                blocked = false;
                waitHandle.Set();
            }
        }


        static XPlayer instance = null;
        /// <summary>
        /// Creates the single XPlayer on the first call and returns that same object afterwards;
        /// the constructor has no access modifier and so is private.
        /// </summary>
        public static XPlayer GetInstance()
        {
            if (instance == null)
            {
                instance = new XPlayer();
            }
            return instance;
        }
        /// <summary>
        /// Set by RunWorkerCompleted and waited on by RunXFile, so RunXFile returns only after the
        /// script worker has finished.
        /// </summary>
        private AutoResetEvent resetEvent = new AutoResetEvent(false);
        private BackgroundWorker worker;
        private DispatcherUnhandledExceptionEventHandler xFileExceptionHandler;
        /// <summary>
        /// gotException and exception hold the first captured exception until Execute rethrows it
        /// or GetAndResetException or RunXFile clears it.
        /// </summary>
        private bool gotException;
        private Exception exception;

        XPlayer()
        {
            xFileExceptionHandler = new DispatcherUnhandledExceptionEventHandler(HandleDispatcherException);
        }

        public void RunXFile(XRunnable xFile, XInfo xInfo)
        {
            exception = null;
            resetEvent.Reset();
            // The application-wide handler is removed and this player's handler attached, removing
            // it first so it is never attached twice across runs; the finally block reverses both.
            Application.Current.DispatcherUnhandledException -= App.UnhandledExceptionHandler;
            Application.Current.DispatcherUnhandledException -= xFileExceptionHandler;
            Application.Current.DispatcherUnhandledException += xFileExceptionHandler;
            gotException = false;
            InitXFile();
            // Sends XPlayerCommand with true before the script starts; the finally block sends the
            // matching false.
            Execute((Action)delegate()
                        {
                            MainWindow.CommandManager.RunAndWait(new XPlayerCommand(MainWindow, true));
                        });
            try
            {
                // With no XInfo given, one is built from the runnable's full type name.
                if (xInfo == null)
                {
                    xInfo = new XInfo(xFile.GetType().ToString());
                }
                // Passes the pair cs.path and a value made of the extension file path and the
                // directory of xInfo.Name, joined by the platform's path separator, to
                // SystemUtil.SetProperties.
                Rennetor.Util.SystemUtil.SetProperties(new string[] { "cs.path", xInfo.GetExtFilePath() + System.IO.Path.PathSeparator + System.IO.Path.GetDirectoryName(xInfo.Name) }.ToList());
                worker = new BackgroundWorker();
                worker.WorkerSupportsCancellation = true;
                // The script runs on this worker's thread: an X is obtained with this player and
                // the MainWindow, the runnable receives it through SetX before RunX, output saving
                // and model comparison run only when xInfo asks, and closeX comes last. An
                // exception anywhere in this sequence skips the remaining steps and reaches
                // RunWorkerCompleted as e.Error.
                worker.DoWork += new DoWorkEventHandler(
                    delegate(object sender, DoWorkEventArgs e)
                        {
                            X x = X.getInstance(this, xInfo, MainWindow);
                            x.XInfo = xInfo;
                            x.Player = this;
                            x.startX();
                            xFile.SetX(x);
                            xFile.RunX();
                            if (xInfo.SaveOutput)
                            {
                                x.saveOutput();
                            }
                            if (xInfo.IsModelTest)
                            {
                                x.runCompareModels();
                            }
                            x.closeX();                            
                        });
                worker.RunWorkerCompleted +=
                    new RunWorkerCompletedEventHandler(RunWorkerCompleted);
                worker.RunWorkerAsync();
                // Blocks the calling thread until the worker finishes; XRunner calls RunXFile from
                // its own BackgroundWorker thread.
                resetEvent.WaitOne();

            }
            finally
            {
                Application.Current.DispatcherUnhandledException -= xFileExceptionHandler;
                Application.Current.DispatcherUnhandledException += App.UnhandledExceptionHandler;
                ExitXFile();
                Execute((Action)delegate()
                {
                    MainWindow.CommandManager.RunAndWait(new XPlayerCommand(MainWindow, false));
                });
            }
            // An exception captured during the run and not already taken by Execute or
            // GetAndResetException is rethrown here, wrapped with its own message, after all
            // cleanup has run.
            if (exception != null)
            {
                throw new Exception(exception.Message, exception);
            }
        }

        private void InitXFile()
        {
            XModality = true;
            X.ClearAutoAnswers();
            X.ClearRequestAutoAnswers();
            X.ClearFileChooserResponses();
            X.ClearDefaultBrowserStartLocation();
        }

        /// <summary>
        /// Each Clear call returns how many queued responses were left over, and any leftover is
        /// reported on the console before modality ends.
        /// </summary>
        private void ExitXFile()
        {
            var unmatchedAutoAnswers = X.ClearAutoAnswers();
            if (unmatchedAutoAnswers > 0)
            {
                Console.Out.WriteLine("WARNING: " + unmatchedAutoAnswers + " unmatched setAutoAnswer() commands in X-file.");
            }
            unmatchedAutoAnswers = X.ClearRequestAutoAnswers();
            if (unmatchedAutoAnswers > 0)
            {
                Console.Out.WriteLine("WARNING: " + unmatchedAutoAnswers + " unmatched setRequestAutoAnswer() commands in X-file.");
            }
            unmatchedAutoAnswers = X.ClearFileChooserResponses();
            if (unmatchedAutoAnswers > 0)
            {
                Console.Out.WriteLine("WARNING: " + unmatchedAutoAnswers + " setFileChooserResponse() commands in X-file.");
            }
            XModality = false;
        }

        /// <summary>
        /// Records a worker error as the pending exception, kept only if none is pending yet, and
        /// releases RunXFile in every case.
        /// </summary>
        private void RunWorkerCompleted(
            object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                HandleException(e.Error);
            }
            if (e.Cancelled == true)
            {
                Console.Out.WriteLine("X-file execution cancelled.");
            }
            resetEvent.Set();
        }

        private void WaitForIdle()
        {
            if (blocked)
            {
                waitHandle.WaitOne();
            }
        }

        /// <summary>
        /// statement runs on the dispatcher at Normal priority, then the script thread waits at the
        /// SetXBlocking gate, then posts an empty ApplicationIdle item and waits up to 10000 ms for
        /// it, which lets queued higher-priority work such as layout and rendering finish first.
        /// Only after that is a captured exception rethrown on the script thread, with the flag
        /// cleared so each exception is thrown once.
        /// </summary>
        public void Execute(Delegate statement)
        {
            MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal, statement);
            // We do not want to allow user input while the test script is running.
            WaitForIdle();
            MainWindow.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate()
            {
            }).Wait(TimeSpan.FromMilliseconds(10000));

            if (gotException == true)
            {
                gotException = false;
                Exception ex = exception;
                exception = null;
                throw ex;
            }
        }

        void HandleDispatcherException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true; // Without this we get a stack trace input from MainWindow.Dispatcher.Invoke.
            HandleException(e.Exception);
        }

        /// <summary>
        /// First one wins: later exceptions are dropped while one is still pending.
        /// </summary>
        private void HandleException(Exception e)
        {
            if (gotException == false)
            {
                gotException = true;
                exception = e;
            }
        }

        /// <summary>
        /// Hands a caller the pending exception and clears it so Execute will not rethrow it;
        /// returns null when none is pending.
        /// </summary>
        public Exception GetAndResetException()
        {
            Exception ex = exception;
            exception = null;
            gotException = false;
            return ex;
        }

    }
}
