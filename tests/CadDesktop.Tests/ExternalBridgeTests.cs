/*
 * ExternalBridge forwards host requests to the desktop as named bridge commands whose arguments
 * are name and value pairs. It also dispatches server commands to callbacks that the host installs
 * through SetGeometryCallbacks and SetFileCallbacks. The fake DesktopUtils records every command
 * and answer as text, in call order, and answers waited commands from a table. The test then
 * compares that record with the callbacks' captured values.
 */
using System.Collections.Generic;
using MineLia;
using Xunit;

namespace CadDesktop.Tests
{
    public class ExternalBridgeTests
    {
        /// <summary>
        /// The desktop's side of the bridge: records each command it is asked to send to the server
        /// and each answer, and answers waited commands from a table.
        /// </summary>
        private class DesktopUtils : IDesktopUtils
        {
            public readonly List<string> Sent = new List<string>();
            /// <summary>
            /// Replies are looked up by command name, and a waited command without an entry throws
            /// KeyNotFoundException.
            /// </summary>
            public readonly Dictionary<string, string> Replies = new Dictionary<string, string>();

            public void RunAction(string actionTag) { Sent.Add("action " + actionTag); }
            public void LeaveFullWindowMode() { Sent.Add("leave full window"); }
            public void RunBridgeCommand(string commandName, params string[] args) { Sent.Add(commandName + " " + string.Join(",", args)); }
            public void RunBridgeCommand(string commandName, string arrayArgName, string[] arrayArg, params string[] args) { Sent.Add(commandName + " " + arrayArgName + "=" + string.Join(";", arrayArg) + " " + string.Join(",", args)); }
            /// <summary>
            /// The command is recorded before its reply is returned, so it shows up in Sent just
            /// like an unwaited one.
            /// </summary>
            public string RunBridgeCommandAndWait(string commandName, params string[] args) { RunBridgeCommand(commandName, args); return Replies[commandName]; }
            public string RunBridgeCommandAndWait(string commandName, string arrayArgName, string[] arrayArg, params string[] args) { RunBridgeCommand(commandName, arrayArgName, arrayArg, args); return Replies[commandName]; }
            public void SendAnswerToServer(string command, string answer) { Sent.Add("answer " + command + "=" + answer); }
            public void CloseDesktopView(IDesktopView desktopView, bool silent) { }
            public bool AcquireLock(string fileName) { Sent.Add("lock " + fileName); return true; }
            public bool IsReadOnly(string fileName) { return false; }
            public void CleanUpFileLock() { }
            public void AddUser(string userName) { }
            public void Cancel(bool blocking) { Sent.Add("cancel " + blocking); }
        }

        [Fact]
        public void HostRequestsReachTheDesktopAndServerCallbacksReachTheHost()
        {
            var utils = new DesktopUtils();
            // Only the two commands that the bridge waits on need replies.
            utils.Replies["GetDirty"] = "true";
            utils.Replies["GetStoredExternalFiles"] = "";
            var bridge = new ExternalBridge();
            bridge.SetDesktopUtils(utils);

            long askedGeom = 0;
            int[][] storedMap = null;
            string openedModel = null;
            // The bridge hands its callback objects to these setters, and the test fills in the
            // handlers it wants to observe.
            bridge.SetGeometryCallbacks = geomCallback =>
            {
                geomCallback.IsGeomPresentInHostCallback = id => { askedGeom = id; return false; };
                geomCallback.StoreRealToVirtualMapCallback = map => storedMap = map;
            };
            bridge.SetFileCallbacks = fileCallback => fileCallback.OpenModelLibraryModelAction = name => openedModel = name;

            bridge.RunAction("new");
            // The argument goes out as the pair "Dirty,true".
            bridge.SetDirty(true);
            // The "true" reply is read back as a boolean.
            Assert.True(bridge.GetDirty());
            bridge.OpenModel("a.mph", "pw");
            // The reply is empty here, yet the call is expected to return true.
            Assert.True(bridge.GetStoredExternalFiles("a.mph", "saved", "out"));
            // The id text "17" reaches the geometry callback as a number, and the map array is
            // passed on to the store callback. The callback's false goes back to the server as an
            // answer.
            bridge.HandleServerCommand("IsGeomPresentInHost", new[] { "17" }, new[] { new[] { 3, 4 } });
            // Only the model name reaches the file callback, and no answer is recorded.
            bridge.HandleServerCommand("OpenModelLibraryModel", new[] { "busbar.mph" }, null);
            // No callback is set for this command, yet it is answered with true.
            bridge.HandleServerCommand("SaveChanges", new string[0], null);

            // GetDirty has no arguments, which leaves the trailing space. OpenModelLibraryModel
            // adds no line at all.
            Assert.Equal(new[]
            {
                "action new",
                "SetDirty Dirty,true",
                "GetDirty ",
                "OpenModel FileName,a.mph,Password,pw",
                "GetStoredExternalFiles MphFileName,a.mph,StoredFolderName,saved,DestinationFolder,out",
                "answer IsGeomPresentInHost=false",
                "answer SaveChanges=true"
            }, utils.Sent);
            Assert.Equal(17, askedGeom);
            Assert.Equal(new[] { 3, 4 }, storedMap[0]);
            Assert.Equal("busbar.mph", openedModel);
        }
    }
}
