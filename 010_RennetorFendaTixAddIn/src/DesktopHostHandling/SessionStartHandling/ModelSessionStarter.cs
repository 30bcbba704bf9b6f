/*
 * Starts the embedded desktop host on first use and then either sets up a new analysis or loads a
 * model file, driving a fixed sequence of CAD-side callbacks around each step. Each step is
 * wrapped in a cold Task and run with RunSynchronously on the scheduler captured from the
 * constructing thread's synchronization context. The ordering logic itself runs on a thread-pool
 * task that polls, every 50 ms, flags set by host callbacks (IsRennetorStarted, ModelIsLoaded).
 * Start rebuilds the per-session tasks on every call because a Task can run only once. Failures
 * are traced, rethrown and then raised again through the WPF application dispatcher.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling
{
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using System.Windows.Threading;
    using Timer = System.Timers.Timer;

    public class ModelSessionStarter
    {
        private readonly IModelSessionStarterConfiguration modelSessionStarterConfiguration;
        /// <summary>
        /// Becomes true only through the post-startup callback installed by PreStartRennetor; the
        /// background loops poll it.
        /// </summary>
        private bool isRennetorStarted;
        /// <summary>
        /// Every step task runs on this scheduler, so host and CAD callbacks execute on the
        /// constructing thread even when they are sequenced from a background thread.
        /// </summary>
        private readonly TaskScheduler taskScheduler;

        protected Task PreStartRennetor { get; private set; }
        protected Task StartRennetor { get; private set; }
        protected Task PostStartRennetor { get; private set; }
        protected Task PreStartNewAnalysis { get; private set; }
        protected Task StartNewAnalysis { get; private set; }
        protected Task PostStartNewAnalysis { get; private set; }
        protected Task PreLoadModel { get; private set; }
        protected Task LoadModel { get; private set; }
        protected Task PostLoadModel { get; private set; }
        protected Task OnCancelLoadModel { get; private set; }
        protected Task OnModelIsLoaded { get; private set; }
        protected Task SetupCadDocument { get; private set; }
        protected Task RunOnCompletion { get; private set; }

        public bool IsRennetorStarted
        {
            get { return isRennetorStarted; }
            private set { isRennetorStarted = value; }
        }

        public bool ModelIsLoaded { get; private set; }

        /// <summary>
        /// Must be constructed on a thread that has a synchronization context, such as the WPF UI
        /// thread; otherwise FromCurrentSynchronizationContext throws InvalidOperationException.
        /// The three startup tasks are created once here, so they run only in the first session
        /// that finds the host not yet started.
        /// </summary>
        public ModelSessionStarter(IModelSessionStarterConfiguration modelSessionStarterConfiguration)
        {
            taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            this.modelSessionStarterConfiguration = modelSessionStarterConfiguration;
            
            PreStartRennetor = new Task(() =>
            {
                // The callback is installed before the host is launched so the startup
                // notification cannot be missed; it is what ends the polling loops.
                modelSessionStarterConfiguration.StartRennetorConfiguration.EmbeddeDesktop.PostApplicationStartupAction = () =>
                {
                    IsRennetorStarted = true;
                };
                
                modelSessionStarterConfiguration.CadSessionStartHandling.PreStartRennetor(
                    modelSessionStarterConfiguration.StartRennetorConfiguration.ModelSessionSelection);
            });

            PostStartRennetor = new Task(() =>
            {
                modelSessionStarterConfiguration.CadSessionStartHandling.PostStartRennetor(
                    modelSessionStarterConfiguration.StartRennetorConfiguration.ModelSessionSelection);
            });

            // Launching the host is delegated to the configuration's StartIxteTia.
            StartRennetor = new Task(modelSessionStarterConfiguration.StartIxteTia);
        }

        /// <summary>
        /// Creates the per-session tasks, then dispatches on LoadOption. Both model-file options
        /// take the same LoadMph path, and any other value throws ArgumentOutOfRangeException. The
        /// method returns before the session is ready, because the remaining work continues on a
        /// background task.
        /// </summary>
        public void Start(INewModelSessionSelection newModelSessionSelection)
        {
            OnCancelLoadModel = new Task(modelSessionStarterConfiguration.CadSessionStartHandling.OnCancelLoadModel);

            SetupCadDocument = new Task(() =>
            {
                modelSessionStarterConfiguration.CadSessionStartHandling.SetupCadDocument(newModelSessionSelection);
            });

            RunOnCompletion = new Task(() =>
            {
                modelSessionStarterConfiguration.CadSessionStartHandling.PostNewModelSession(newModelSessionSelection);
            });

            switch (newModelSessionSelection.LoadOption)
            {
                case ModelLoadOption.NewModelFromCadDoc:
                    {
                        PreStartNewAnalysis = new Task(modelSessionStarterConfiguration.CadSessionStartHandling.PreStartNewAnalysis);
                        PostStartNewAnalysis = new Task(modelSessionStarterConfiguration.CadSessionStartHandling.PostStartNewAnalysis);

                        NewAnalysis(newModelSessionSelection);
                        break;
                    }

                case ModelLoadOption.MphFromCadDoc:
                    {
                        LoadMph(newModelSessionSelection);
                        break;
                    }

                case ModelLoadOption.Mph:
                    {
                        LoadMph(newModelSessionSelection);
                        break;
                    }

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void NewAnalysis(INewModelSessionSelection newModelSessionSelection)
        {
            // Captured now so the StartNewAnalysis task uses the value as it was when Start was
            // called.
            bool? dirtyValueOfCurrentModel = newModelSessionSelection.DirtyValueToSetBeforeStarting;

            bool firstTime = false;
            // Pre-start and launch run right away on the captured scheduler; firstTime records
            // this so that the post-start step runs only in the same session.
            if (!IsRennetorStarted)
            {
                firstTime = true;
                PreStartRennetor.RunSynchronously(taskScheduler);
                StartRennetor.RunSynchronously(taskScheduler);
            }

            StartNewAnalysis = new Task(() =>
            {
                CsCommands.StartNewAnalysis(dirtyValueOfCurrentModel);
            });

            Action waitOnRennetor = () =>
            {
                try
                {
                    // Blocks the thread-pool thread, not the UI thread, until the host signals
                    // startup.
                    while (!IsRennetorStarted)
                    {
                        DelayTask(50).Wait();
                    }

                    if (firstTime)
                    {
                        PostStartRennetor.RunSynchronously(taskScheduler);
                    }

                    // Order: post-start (first session only), pre-analysis, the new analysis
                    // unless skipped, post-analysis, CAD document setup, completion. Calling
                    // RunSynchronously from this background thread queues each task on the
                    // captured scheduler and waits for it, so each step finishes before the next
                    // one begins.
                    PreStartNewAnalysis.RunSynchronously(taskScheduler);
                    if (!newModelSessionSelection.SkipStartNewAnalysis)
                    {
                        StartNewAnalysis.RunSynchronously(taskScheduler);
                    }

                    PostStartNewAnalysis.RunSynchronously(taskScheduler);
                    SetupCadDocument.RunSynchronously(taskScheduler);

                    RunOnCompletion.RunSynchronously(taskScheduler);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Exception in NewAnalysis: " + e);
                    // Rethrown so the background task ends faulted and the failure continuation
                    // below runs.
                    throw;
                }
            };

            var newAnalysisTask = Task.Factory.StartNew(waitOnRennetor);
            // RunAfterFinish runs only when the whole sequence completed without fault, and only
            // if the caller supplied it.
            newAnalysisTask.ContinueWith(t =>
            {
                if (newModelSessionSelection.RunAfterFinish != null)
                {
                    newModelSessionSelection.RunAfterFinish();
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
            // NotOnRanToCompletion also covers cancellation, where Exception is null, hence the
            // check. A fault is rethrown as its AggregateException inside Dispatcher.Invoke on the
            // application dispatcher.
            newAnalysisTask.ContinueWith(t =>
            {
                if (t.Exception != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Trace.WriteLine("Task startNewAnalysis exception.");
                        throw t.Exception;
                    });
                }
            }, TaskContinuationOptions.NotOnRanToCompletion);
        }

        /// <summary>
        /// Loads a model file through the host. The PreLoadModel step installs a ModelInitialized
        /// callback that sets ModelIsLoaded, which the wait loop below polls.
        /// </summary>
        private void LoadMph(INewModelSessionSelection newModelSessionSelection)
        {
            PreLoadModel = new Task(() =>
            {
                modelSessionStarterConfiguration.StartRennetorConfiguration.EmbeddeDesktop.ModelInitialized = () =>
                {
                    ModelIsLoaded = true;
                };

                modelSessionStarterConfiguration.CadSessionStartHandling.PreLoadModel(newModelSessionSelection);
            });

            PostLoadModel = new Task(() =>
            {
                modelSessionStarterConfiguration.CadSessionStartHandling.PostModelLoaded(newModelSessionSelection);
            });

            bool firstTime = false;
            if (!IsRennetorStarted)
            {
                firstTime = true;
                PreStartRennetor.RunSynchronously(taskScheduler);
                StartRennetor.RunSynchronously(taskScheduler);
            }

            LoadModel = new Task(() =>
            {
                CsCommands.LoadModel(newModelSessionSelection.OptionalMphFilePath, newModelSessionSelection.OptionalMphPassword);
            });

            Action waitOnRennetor = () =>
            {
                try
                {
                    while (!IsRennetorStarted)
                    {
                        DelayTask(50).Wait();
                    }

                    // In the session that starts the host, only the post-start step runs here and
                    // the explicit load steps are skipped; in later sessions the model is loaded
                    // through PreLoadModel, LoadModel and PostLoadModel.
                    if (firstTime)
                    {
                        PostStartRennetor.RunSynchronously(taskScheduler);
                    }
                    else
                    {
                        PreLoadModel.RunSynchronously(taskScheduler);
                        // Reset after the callback is installed and before the load is issued, so
                        // a true value left from an earlier load cannot end the wait below before
                        // this model is initialized.
                        ModelIsLoaded = false;
                        LoadModel.RunSynchronously(taskScheduler);
                        
                        while (!ModelIsLoaded)
                        {
                            DelayTask(50).Wait();
                        }

                        PostLoadModel.RunSynchronously(taskScheduler);
                    }

                    // Both branches finish with CAD document setup and then the completion step.
                    SetupCadDocument.RunSynchronously(taskScheduler);

                    RunOnCompletion.RunSynchronously(taskScheduler);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Exception in load: " + e);
                    throw;
                }
            };


            // Only a failure continuation is attached here; it behaves like the one in
            // NewAnalysis, and no RunAfterFinish call follows a successful load.
            Task.Factory.StartNew(waitOnRennetor).ContinueWith(t =>
            {
                if (t.Exception != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Trace.WriteLine("Task Load exception.");
                        throw t.Exception;
                    });
                }
            }, TaskContinuationOptions.NotOnRanToCompletion);
        }

        /// <summary>
        /// Returns a task that completes once after the given delay, using a one-shot
        /// System.Timers.Timer (AutoReset false) whose Elapsed handler runs on a thread-pool
        /// thread. TrySetResult tolerates a repeated signal. The Interval setter throws
        /// ArgumentException for a value of zero or less.
        /// </summary>
        public static Task DelayTask(double milliseconds)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();

            var timer = new Timer();
            timer.Elapsed += (obj, arguments) =>
            {
                taskCompletionSource.TrySetResult(true);
            };

            timer.Interval = milliseconds;
            timer.AutoReset = false;
            timer.Start();

            return taskCompletionSource.Task;
        }
    }
}
