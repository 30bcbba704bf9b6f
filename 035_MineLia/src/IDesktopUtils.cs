/*
 * Desktop-level services: running actions and bridge commands, sending answers to a server,
 * closing views, file locking and read-only checks, adding users and cancelling.
 */
using System;

namespace MineLia {
    public interface IDesktopUtils {

        void RunAction(string actionTag);

        void LeaveFullWindowMode();

        void RunBridgeCommand(String commandName, params string[] args);

        /// <summary>
        /// This overload passes one named string array alongside the ordinary params arguments.
        /// </summary>
        void RunBridgeCommand(String commandName, string arrayArgName, string [] arrayArg, params string[] args);

        /// <summary>
        /// Returns the command's string result, unlike the void RunBridgeCommand overloads.
        /// </summary>
        string RunBridgeCommandAndWait(String commandName, params string[] args);

        string RunBridgeCommandAndWait(String commandName, string arrayArgName, string [] arrayArg, params string[] args);

        void SendAnswerToServer(string command, string answer);

        void CloseDesktopView(IDesktopView desktopView, bool silent);

        bool AcquireLock(String fileName);

        bool IsReadOnly(String fileName);

        void CleanUpFileLock();

        void AddUser(string userName);

        void Cancel(bool blocking);
    }
}
