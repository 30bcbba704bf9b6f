/*
 * Checks that two progress handlers, each built with its own desktop name and its own bar, keep
 * their progress apart. Starting progress on the first handler must reach only the first bar. A
 * fake bar records which calls it received, and both handlers are cancelled in finally.
 */
using System.Collections.Generic;
using System.Threading;
using Rennetor.FendaTix.AddIn.ProgressHandling;
using Xunit;

namespace CadDesktop.Tests
{
    public class ProgressHandlerTests
    {
        /// <summary>
        /// Records only start and end calls, locking Calls because the handler may call it from a
        /// thread other than the test's. Started lets the test block until the start call has
        /// arrived.
        /// </summary>
        private class ProgressBar : IProgressBarHandler
        {
            public readonly List<string> Calls = new List<string>();
            public readonly ManualResetEventSlim Started = new ManualResetEventSlim();

            public void StartProgressBar(int start, int end, string titel) { lock (Calls) { Calls.Add("start " + titel); } Started.Set(); }
            public void EndProgressBar() { lock (Calls) { Calls.Add("end"); } }
            public void UpdateProgressValue(int progressValue) { }
            public void UpdateProgressTitle(string progressTitle) { }
        }

        [Fact]
        public void EachDesktopsProgressShowsOnItsOwnBar()
        {
            var barA = new ProgressBar();
            var barB = new ProgressBar();
            var handlerA = new ProgressHandler("desktopA", barA);
            var handlerB = new ProgressHandler("desktopB", barB);
            try
            {
                handlerA.StartNewProgress(0, 100, "Meshing");
                // Waits up to five seconds instead of checking at once, so a start call delivered
                // later still counts. On failure, the message lists the second bar's calls to show
                // whether the progress went to the wrong bar.
                Assert.True(barA.Started.Wait(5000), string.Join("; ", barB.Calls));
                Assert.Equal("start Meshing", barA.Calls[0]);
                Assert.DoesNotContain("start Meshing", barB.Calls);
            }
            finally
            {
                // Both handlers are cancelled even when an assert fails, so no progress is left
                // running after the test.
                handlerA.CancelProgressBar();
                handlerB.CancelProgressBar();
            }
        }
    }
}
