/*
 * Implements MineLia.IDesktopUtils for one main window by forwarding each call. Actions go through
 * WidgetUtil, and bridge requests are wrapped in CadAddinCommand, CadAddinResponseCommand,
 * LeaveFullWindowModeCommand or ProgressCommand and handed to the window's command manager. File
 * locking goes to FileLockManager, and user records go to FileUserManager. The RunBridgeCommand
 * overloads return nothing, while the AndWait overloads call RunAndWait and return the add-in
 * answer taken from the CommandAnswer entry for this window's tag.
 */
using System;
using System.Text;
using IxteTia.Bridge;
using Rennetor.Command;
using IxteTia.Controls;
using Rennetor.NData;
using Rennetor.Util;
using Rennetor.Communication;

namespace IxteTia {
    public class IxteTiaUtils : MineLia.IDesktopUtils {
        private MainWindow mainWindow;
        public IxteTiaUtils(MainWindow mainWindow) {
            this.mainWindow = mainWindow;
        }

        public void RunAction(string actionTag) {
            WidgetUtil.RunAction(mainWindow, actionTag);
        }

        public void LeaveFullWindowMode() {
            IBridgeCommandManager cmdMgr = mainWindow.CommandManager;
            cmdMgr.Run(new LeaveFullWindowModeCommand(mainWindow));
        }

        public void RunBridgeCommand(string commandName, params string[] args) {
            IBridgeCommandManager cmdMgr = mainWindow.CommandManager;

            CadAddinCommand cmd = new CadAddinCommand(mainWindow, commandName);
            // args holds name/value pairs: {"Mode", "fast"} adds one parameter, Mode=fast. An odd
            // count makes args[i + 1] throw IndexOutOfRangeException before anything is run.
            for (int i = 0; i < args.Length; i += 2) {
                cmd.AddParameter(args[i], args[i + 1]);
            }
            cmdMgr.Run(cmd);
        }

        public void RunBridgeCommand(string commandName, string arrayArgName, string[] arrayArg, params string[] args) {
            IBridgeCommandManager cmdMgr = mainWindow.CommandManager;

            CadAddinCommand cmd = new CadAddinCommand(mainWindow, commandName);
            // The array parameter is added before the name/value pairs, which follow the same
            // even-count rule.
            cmd.AddParameter(arrayArgName, arrayArg);
            for (int i = 0; i < args.Length; i += 2) {
                cmd.AddParameter(args[i], args[i + 1]);
            }
            cmdMgr.Run(cmd);
        }

        public string RunBridgeCommandAndWait(string commandName, params string[] args) {
            IBridgeCommandManager cmdMgr = mainWindow.CommandManager;

            CadAddinCommand cmd = new CadAddinCommand(mainWindow, commandName);
            for (int i = 0; i < args.Length; i += 2) {
                cmd.AddParameter(args[i], args[i + 1]);
            }
            CommandAnswer answer = cmdMgr.RunAndWait(cmd);
            // The answer is read from the part of the CommandAnswer that belongs to this window's
            // tag.
            return answer.GetMainWindow(mainWindow.Tag).CadAddinData.Answer;
        }

        public string RunBridgeCommandAndWait(string commandName, string arrayArgName, string[] arrayArg, params string[] args) {
            IBridgeCommandManager cmdMgr = mainWindow.CommandManager;

            CadAddinCommand cmd = new CadAddinCommand(mainWindow, commandName);
            cmd.AddParameter(arrayArgName, arrayArg);
            for (int i = 0; i < args.Length; i += 2) {
                cmd.AddParameter(args[i], args[i + 1]);
            }
            CommandAnswer answer = cmdMgr.RunAndWait(cmd);
            return answer.GetMainWindow(mainWindow.Tag).CadAddinData.Answer;
        }

        public void SendAnswerToServer(string commandName, string answer) {
            // Replies with the command name and the answer text in a CadAddinResponseCommand.
            CadAddinResponseCommand response = new CadAddinResponseCommand(mainWindow);
            response.AddParameter("Command", commandName);
            response.AddParameter("Answer", answer);
            mainWindow.CommandManager.Run(response);
        }

        public void CloseDesktopView(MineLia.IDesktopView desktopView, bool silent) {
            mainWindow.CloseDesktopView(desktopView, silent);
        }

        public bool AcquireLock(string fileName) {
            return FileLockManager.AcquireLock(fileName);
        }

        public bool IsReadOnly(string fileName) {
            return FileLockManager.IsReadOnly(fileName);
        }

        public void CleanUpFileLock() {
            FileLockManager.CleanUp();
        }

        /// <summary>
        /// Add userName to the file users of the client.
        /// </summary>
        public void AddUser(string userName) {
            // The stored value is the user name followed by 16 random bytes in Base64, passed
            // through SecurityUtil.Encrypt; it is assigned under userName, and the manager then
            // saves.
            Rennetor.Util.FileUserManager man = new Rennetor.Util.FileUserManager();
            byte[] randomBytes = new byte[16];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create()) {
                rng.GetBytes(randomBytes);
            }
            string passwordHash = userName + Convert.ToBase64String(randomBytes);
            passwordHash = new string(Rennetor.Util.SecurityUtil.Encrypt(passwordHash.ToCharArray()));
            man.UserToPassword[userName] = passwordHash;
            man.Save();
        }

        public void Cancel(bool blocking) {
            // Sends a progress command with canceled set and stop level -1; the caller chooses
            // whether it blocks.
            mainWindow.CommandManager.Run(new ProgressCommand(mainWindow, true, -1, blocking));
        }
    }
}
