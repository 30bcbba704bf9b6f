/*
 * A fake session handler records each step, and the test sets the desktop command delegates to
 * record the desktop's side as well. With a plain SynchronizationContext current, one
 * ModelSessionStarter runs two sessions. The first is a new analysis that brings the desktop up;
 * the second loads an .mph file into that desktop. Each session is awaited through an event, and
 * the recorded steps show the order and that the desktop started only once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling;
using Xunit;

namespace CadDesktop.Tests
{
    public class ModelSessionStarterTests
    {
        private class Selection : INewModelSessionSelection
        {
            public Action RunAfterFinish { get; set; }
            public ModelLoadOption LoadOption { get; set; }
            public string OptionalMphFilePath { get; set; }
            public string OptionalMphPassword { get; set; }
            public bool? DirtyValueToSetBeforeStarting { get; set; }
            public bool SkipStartNewAnalysis { get; set; }
        }

        /// <summary>
        /// The CAD add-in's session handling: records each step, and the last one of a session
        /// signals that it is done.
        /// </summary>
        private class SessionHandling : ICadSessionStartHandling, IModelSessionStarterConfiguration
        {
            public readonly List<string> Steps = new List<string>();
            /// <summary>
            /// The last step of each session sets this event, which lets the test wait for a
            /// session to finish.
            /// </summary>
            public readonly AutoResetEvent SessionDone = new AutoResetEvent(false);
            public HostDesktop Desktop;

            /// <summary>
            /// Additions are locked so that steps recorded from different threads cannot corrupt
            /// the list.
            /// </summary>
            public void Record(string step) { lock (Steps) { Steps.Add(step); } }

            public StartRennetorConfiguration StartRennetorConfiguration { get; set; }
            public ICadSessionStartHandling CadSessionStartHandling { get { return this; } }

            // The desktop comes up and reports that the application has started.
            public void StartIxteTia() { Record("start desktop"); Desktop.PostApplicationStartup(); }

            public void PreStartRennetor(INewModelSessionSelection s) { Record("pre start"); }
            public void PostStartRennetor(INewModelSessionSelection s) { Record("post start"); }
            public void OnCancelLoadModel() { Record("cancel"); }
            public void PostStartNewAnalysis() { Record("post new"); }
            public void PreStartNewAnalysis() { Record("pre new"); }
            public void PreLoadModel(INewModelSessionSelection s) { Record("pre load"); }
            public void PostModelLoaded(INewModelSessionSelection s) { Record("post load"); }
            public void SetupCadDocument(INewModelSessionSelection s) { Record("setup document " + s.LoadOption); }
            public void PostNewModelSession(INewModelSessionSelection s) { Record("session done"); SessionDone.Set(); }
        }

        [Fact]
        public void NewAnalysisStartsTheDesktopOnceAndALaterMphIsLoadedIntoIt()
        {
            var handling = new SessionHandling { Desktop = new HostDesktop() };
            var newSelection = new Selection { LoadOption = ModelLoadOption.NewModelFromCadDoc };
            // The configuration carries the desktop and the first selection.
            handling.StartRennetorConfiguration = new StartRennetorConfiguration(null, handling.Desktop, newSelection, "", false);
            // The desktop's commands, as the host window binds them.
            CsCommands.RunAction = action => handling.Record("desktop " + action);
            // Opening records the step and then fires ModelInitialized. The starter must have set
            // that action by now, or the call throws.
            CsCommands.OpenModelCommand = (file, password) =>
            {
                handling.Record("desktop open " + file + " " + password);
                handling.Desktop.ModelInitialized();
            };
            // Stands for the add-in's window thread, to which the session steps are posted.
            SynchronizationContext previous = SynchronizationContext.Current;
            // The default context's Post queues work on the thread pool, so the session steps run
            // off the test thread.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try
            {
                var starter = new ModelSessionStarter(handling);
                var finished = new ManualResetEventSlim();
                // The first session signals through RunAfterFinish. A timeout fails the test with
                // the steps recorded so far.
                newSelection.RunAfterFinish = finished.Set;

                starter.Start(newSelection);
                Assert.True(finished.Wait(10000), string.Join("; ", handling.Steps));
                Assert.True(starter.IsRennetorStarted);

                // The auto-reset event may still be set from the first session, so it is reset to
                // make the wait cover only the second one.
                handling.SessionDone.Reset();
                starter.Start(new Selection { LoadOption = ModelLoadOption.Mph, OptionalMphFilePath = "a.mph", OptionalMphPassword = "pw" });
                Assert.True(handling.SessionDone.WaitOne(10000), string.Join("; ", handling.Steps));
                Assert.True(starter.ModelIsLoaded);
            }
            finally
            {
                // The static delegates and the previous context are restored so they do not leak
                // into other tests.
                CsCommands.RunAction = null;
                CsCommands.OpenModelCommand = null;
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            // "start desktop" appears once, and the second session begins with "pre load" with no
            // start steps before it.
            Assert.Equal(new[]
            {
                "pre start", "start desktop", "post start", "pre new", "desktop new", "post new",
                "setup document NewModelFromCadDoc", "session done",
                "pre load", "desktop open a.mph pw", "post load", "setup document Mph", "session done"
            }, handling.Steps);
        }
    }
}
