/*
 * Sends commands to a server over the Java bridge and routes each answer to the registered answer
 * handlers. Run puts a command in a blocking or nonblocking queue and starts it only if that queue
 * was empty; when an asynchronous command completes, its worker advances the queue, so queued
 * commands of a category go out one after another. RunAndWait sends on the caller's thread, and
 * two ManualResetEvents keep it from overlapping an asynchronous blocking send. Commands given
 * with a responder are held in emptyQueuesCommands until every queue drains. A subclass supplies
 * the transport through SendCommand, and the sending thread resumes only once HandleAnswer sets
 * the handler's wait handle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.ComponentModel;

using JavaBridge;
using Rennetor.NData;
using Rennetor.Command;

using Util;

using Rennetor.Util;
using Communication.Communication;

namespace Rennetor.Communication
{
    /// <summary>
    /// Shared base for bridge transports; subclasses implement SendCommand, Close and
    /// IsServerLocked, while queueing, client blocking and answer dispatch live here.
    /// </summary>
    public abstract class BridgeCommandManager : IBridgeCommandManager
    {
        /// <summary>
        /// Queue keys chosen by GetCommandCategory, so commandQueues holds at most these two
        /// entries.
        /// </summary>
        private const string BLOCKING = "blocking";
        private const string NONBLOCKING = "nonblocking";

        /// <summary>
        /// Every answer, event, error and conflict is fanned out to these handlers in array order.
        /// </summary>
        private ICommandAnswerHandler[] answerHandlers;
        private IClientBlocker clientBlocker;
        private ICommunicationErrorHandler communicationErrorHandler;

        private Dictionary<string, CommandQueue> commandQueues = new Dictionary<string, CommandQueue>();

        /// <summary>
        /// Starts signaled; reset when an asynchronous blocking command is started and set again
        /// when its worker finishes, so a blocking RunAndWait waits for that command.
        /// </summary>
        private ManualResetEvent runAndWaitHandle = new ManualResetEvent(true);
        /// <summary>
        /// Starts signaled; RunAndWait resets it before a synchronous blocking send and the send
        /// sets it once the answer arrives, and asynchronous blocking commands wait on it before
        /// sending.
        /// </summary>
        private ManualResetEvent runningRunAndWaitHandle = new ManualResetEvent(true);

        /// <summary>
        /// Set once a DISPOSE command passes through Run, then handed to CommandIsSendable for each
        /// later asynchronous command.
        /// </summary>
        private bool disposeCommandSent = false;

        /// <summary>
        /// Responder commands deferred until all queues are empty; the queue object also serves as
        /// the lock for the check-and-enqueue and the drain.
        /// </summary>
        private Queue<BridgeCommand> emptyQueuesCommands = new Queue<BridgeCommand>();

        /// <summary>
        /// While true, Run only queues new commands without starting them, and responder commands
        /// keep being deferred.
        /// </summary>
        private volatile bool RunningEmptyQueuesCommand = false;

        public bool SingleProcess { get; private set; }


        public string SessionToken { get; protected set; }


        public bool IsGraphicsServer { get; private set; }


        public BridgeCommandManager(bool singleProcess, ICommandAnswerHandler[] answerHandlers, IClientBlocker clientBlocker, ICommunicationErrorHandler communicationErrorHandler)
        {
            SingleProcess = singleProcess;

            this.answerHandlers = answerHandlers;
            this.clientBlocker = clientBlocker;
            this.communicationErrorHandler = communicationErrorHandler;

            // Starts empty so the first answer carrying a session token counts as a new connection
            // in HandleConnection.
            SessionToken = "";
        }


        public ClientType ClientType { get; set; }


        public string Host { get; set; }


        public string Port { get; set; }


        public bool Encryption { get; set; }


        public string Username { get; set; }


        public string PasswordHash { get; set; }


        public static void ExitJava()
        {
            JavaBridge.JavaBridge.ExitJava();
        }


        public bool IsNull()
        {
            return false;
        }


        /// <summary>
        /// Sends the command on the calling thread and returns the answer that ProcessCommandAnswer
        /// stored on it; a blocking command first waits for any asynchronous blocking command to
        /// finish.
        /// </summary>
        public CommandAnswer RunAndWait(BridgeCommand command)
        {
            if (command.IsBlocking())
            {
                // On the CAD desktop a context-menu request is answered with an empty
                // CommandAnswer instead of waiting when blocking commands are still queued.
                if (SystemUtil.IsCadDesktop && command.CommandName == BridgeCommand.CommandType.GETCONTEXTMENU && commandQueues.ContainsKey(BLOCKING) && !commandQueues[BLOCKING].IsEmpty())
                {
                    return new CommandAnswer();
                }

                runAndWaitHandle.WaitOne();
                // Marks a synchronous blocking send as running so asynchronous blocking workers
                // hold back until its answer arrives.
                runningRunAndWaitHandle.Reset();
            }

            // Passes no queue, so this send neither touches commandQueues nor starts a next
            // command when it ends.
            Run(true, null, command);
            return command.Answer;
        }


        /// <summary>
        /// With a null responder the command is not sent at all. If queues are busy or a deferred
        /// batch is running the command is deferred; otherwise it runs at once and the responder is
        /// called on this thread.
        /// </summary>
        public void RunAndWait(BridgeCommand command, IRunAndWaitResponder responder)
        {
            if (responder != null)
            {

                Boolean lockTaken = false;
                try
                {
                    // Checking and enqueuing under the same lock that
                    // RunCurrentEmptyQueuesCommands takes keeps a command from being added after
                    // the drain has taken its snapshot.
                    Monitor.Enter(emptyQueuesCommands, ref lockTaken);
                    if (!AreAllQueuesEmpty() || RunningEmptyQueuesCommand)
                    {
                        command.Responder = responder;
                        emptyQueuesCommands.Enqueue(command);
                        return;
                    }

                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(emptyQueuesCommands);
                    }
                }

                // The lock is released before this call, so the blocking send does not hold up
                // other threads deferring commands.
                CommandAnswer resp = RunAndWait(command);

                responder.ResponseAction(resp);
            }
        }

        /// <summary>
        /// Returns true when no queue exists yet; one queue holding anything makes it false.
        /// </summary>
        public bool AreAllQueuesEmpty()
        {
            bool areAllEmpty = true;

            foreach (var queue in commandQueues.Values)
            {
                if (!queue.IsEmpty())
                {
                    areAllEmpty = false;
                }
            }
            
            return areAllEmpty;
        }


        /// <summary>
        /// Called when a queue completion finds every queue empty. Moves the deferred commands into
        /// a local queue under the lock, raises RunningEmptyQueuesCommand, then runs each
        /// synchronously in order and hands its answer to its responder.
        /// </summary>
        public void RunCurrentEmptyQueuesCommands()
        {
            Queue<BridgeCommand> tempEmptyQueuesCommands = new Queue<BridgeCommand>();

            Boolean lockTaken = false;
            try
            {
                Monitor.Enter(emptyQueuesCommands, ref lockTaken);
                while (emptyQueuesCommands.Count > 0)
                {
                    tempEmptyQueuesCommands.Enqueue(emptyQueuesCommands.Dequeue());
                }

                // Raised inside the lock so any responder command arriving during the batch is
                // deferred to the next drain instead of overtaking it.
                RunningEmptyQueuesCommand = true;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(emptyQueuesCommands);
                }
            }

            while (tempEmptyQueuesCommands.Count > 0)
            {
                BridgeCommand cmd = tempEmptyQueuesCommands.Dequeue();
                CommandAnswer resp = RunAndWait(cmd);
                cmd.Responder.ResponseAction(resp);
            }

            RunningEmptyQueuesCommand = false;

            // Commands that Run queued while the batch was running were not started, so each
            // non-empty queue is restarted here.
            foreach (var queue in commandQueues.Values)
            {
                if (!queue.IsEmpty())
                {
                    BridgeCommand nextInQueue = queue.PopAndPeekNextInQueue();
                    if (nextInQueue != null)
                    {
                        if (nextInQueue.IsBlocking())
                        {
                            runningRunAndWaitHandle.WaitOne();
                        }
                        Run(false, queue, nextInQueue);
                    }
                }
            }
        }

        /// <summary>
        /// Asynchronous entry point. Example: three nonblocking commands in a row: the first is
        /// started at once, the other two wait, and the first one's worker starts the second when
        /// it completes.
        /// </summary>
        public void Run(BridgeCommand command)
        {
            string command_category = GetCommandCategory(command);

            if (!commandQueues.ContainsKey(command_category))
            {
                // Queues are created on first use of a category.
                commandQueues.Add(command_category, new CommandQueue());
            }

            CommandQueue commandQueue = commandQueues[command_category];

            // Starts the command only when it became the queue's head and no deferred batch is
            // running; otherwise a completing worker or RunCurrentEmptyQueuesCommands starts it
            // later.
            if (commandQueue.AddToQueue(command) && !RunningEmptyQueuesCommand)
            {
                Run(false, commandQueue, command);
            }
        }


        /// <summary>
        /// Each send gets a fresh handler, which owns its own wait handle and answer.
        /// </summary>
        private void Run(bool sync, CommandQueue commandQueue, BridgeCommand command)
        {
            if (command.CommandName == BridgeCommand.CommandType.DISPOSE)
            {
                // Recorded before sending so commands that start later see the dispose through
                // CommandIsSendable.
                disposeCommandSent = true;
            }
            
            OutgoingCommandHandler commandHandler = new OutgoingCommandHandler(this, sync, commandQueue, command);
            commandHandler.Run();
        }


        /// <summary>
        /// Only blocking-category commands reach the client blocker; callers pass true before a
        /// send and false after it.
        /// </summary>
        private void Block(BridgeCommand command, String commandCategory, bool block)
        {
            if (!NONBLOCKING.Equals(commandCategory))
            {
                clientBlocker.Block(command, block);
            }
        }


        /// <summary>
        /// Connection data is handled first so event handlers see the current session token; the
        /// answer is stored on the command before HandleError, which may throw, so the command
        /// keeps its answer even then.
        /// </summary>
        private void ProcessCommandAnswer(CommandAnswer answer, BridgeCommand command, bool runAndWait)
        {
            HandleConnection(answer);
            HandleEventData(command, answer);
            command.Answer = answer;
            HandleError(command, answer, runAndWait);
        }


        /// <summary>
        /// Dispatch for commands the server initiates, reached through IncomingCommandHandler.
        /// </summary>
        private void ProcessServerCommand(CommandAnswer answer)
        {
            foreach (ICommandAnswerHandler answerHandler in answerHandlers)
            {
                answerHandler.HandleServerCommand(answer);
            }
        }


        protected string GetCommandCategory(BridgeCommand command)
        {
            string command_category = BLOCKING;
            if (!command.IsBlocking())
            {
                command_category = NONBLOCKING;
            }

            return command_category;
        }


        /// <summary>
        /// IsGraphicsServer is compared as the string "True" and is only ever switched on here.
        /// </summary>
        private void HandleConnection(CommandAnswer data)
        {
            if (data.IsGraphicsServer == "True")
            {
                IsGraphicsServer = true;
            }

            // Handlers are notified once per distinct token; a repeated token or a null token
            // notifies nobody.
            if (data != null && data.SessionToken != null && data.SessionToken != SessionToken)
            {
                SessionToken = data.SessionToken;
                // notify that we have just connected
                foreach (ICommandAnswerHandler answerHandler in answerHandlers)
                {
                    answerHandler.HandleConnection(data);
                }
            }
        }

        private void HandleEventData(BridgeCommand command, CommandAnswer data)
        {
            foreach (ICommandAnswerHandler answerHandler in answerHandlers)
            {
                answerHandler.HandleEventData(command, data);
            }
        }


        /// <summary>
        /// Marking the handler fatal and releasing its wait lets the sending thread resume and skip
        /// ProcessCommandAnswer; the exception is reported even when no handler is given.
        /// </summary>
        protected void HandleCommunicationError(Exception ex, CommandHandler handler)
        {
            if (handler != null)
            {
                handler.FatalError = true;
                handler.HandleAnswer();
            }

            communicationErrorHandler.HandleException(ex);
        }


        /// <summary>
        /// An expired license is reported without stopping further processing. Low-priority
        /// exceptions go to the handlers and processing continues; any other exception is thrown,
        /// so the answer-type switch is not reached.
        /// </summary>
        private void HandleError(BridgeCommand command, CommandAnswer data, bool runAndWait)
        {
            if (data.LicenseExpired != null)
            {
                communicationErrorHandler.HandleLicenseExpired(data.LicenseExpired);
            }

            if (data != null && data.Exception != null)
            {
                Exception ex = CommandUtil.createException(data.Exception);

                if (data.Exception.LowPriorityError)
                {
                    foreach (ICommandAnswerHandler answerHandler in answerHandlers)
                    {
                        answerHandler.HandleLowPriorityError(command, ex);
                    }
                }

                else
                {
                    // for newer standalone clients: if the Java side supplies upgrade versions, update the exception
                    if (ex is CsException)
                    {

                        // The download-version rewrite is done only in single-process mode or when
                        // a "java" folder exists under the root from GetCsRoot.
                        if (SingleProcess || Directory.Exists(SystemUtil.GetCsRoot() + Path.DirectorySeparatorChar + "java"))
                        {
                            CsException csEx = (CsException)ex;
                            
                            var parameterPairs = csEx.ParameterPairs;
                            string prevClientVer = "";
                            string clientVerKey = "";

                            string prevServerVer = "";
                            string serverVerKey = "";

                            bool provideLink = false;

                            // Scans every value for the three markers; a later match overwrites an
                            // earlier one. Example: a value "CLIENT_DOWNLOAD_VERSIONx" under key k
                            // gives prevClientVer "x" and clientVerKey k.
                            foreach (var parameterPair in parameterPairs)
                            {

                                var pairEnumerator = parameterPair.GetEnumerator();
                                Tuple<string, string> pair;

                                string key = "";
                                string val = "";

                                while (pairEnumerator.MoveNext())
                                {
                                    pair = pairEnumerator.Current;

                                    key = pair.Item1;
                                    val = pair.Item2;

                                    if (val != null && val.StartsWith("CLIENT_DOWNLOAD_VERSION"))
                                    {
                                        prevClientVer = val.Substring("CLIENT_DOWNLOAD_VERSION".Length);
                                        clientVerKey = key;
                                    }

                                    else if (val != null && val.StartsWith("SERVER_DOWNLOAD_VERSION"))
                                    {
                                        prevServerVer = val.Substring("SERVER_DOWNLOAD_VERSION".Length);
                                        serverVerKey = key;
                                    }

                                    else if (val != null && val.StartsWith("PROVIDE_CLIENT_DOWNLOAD_LINK"))
                                    {
                                        provideLink = true;
                                    }
                                }

                            }

                            // Only when the link marker appears is the exception replaced by one
                            // with the same message and just the two version pairs; a marker that
                            // never appeared adds a pair with an empty key and value.
                            if (provideLink)
                            {
                                CsException newCsEx = new CsException(csEx.Message);
                                newCsEx.AddParameterPair(clientVerKey, prevClientVer);
                                newCsEx.AddParameterPair(serverVerKey, prevServerVer);
                                ex = newCsEx;
                            }

                        }
                    }

                    // In the synchronous path this reaches the RunAndWait caller; in the
                    // asynchronous path it leaves RunWorkerCompleted after its finally block has
                    // advanced the queue.
                    throw ex;
                }
            }

            // Answer types other than the three listed are ignored.
            switch (data.ServerAnswer())
            {
                case ServerAnswerType.SUCCESS:
                    break;
                case ServerAnswerType.CONFLICT:
                    foreach (ICommandAnswerHandler answerHandler in answerHandlers)
                    {
                        answerHandler.HandleConflict(data.Conflicts);
                    }
                    break;
                case ServerAnswerType.LOCKED:
                    foreach (ICommandAnswerHandler answerHandler in answerHandlers)
                    {
                        answerHandler.HandleServerLocked(command, data.ServerLockedInfo, runAndWait);
                    }

                    break;
            }
        }


        protected abstract void SendCommand(OutgoingCommandHandler commandHandler);


        public abstract void Close();


        public abstract bool IsServerLocked();


        /// <summary>
        /// Dispose goes first so that disposeCommandSent is set, then exit, and only then the
        /// subclass closes the transport.
        /// </summary>
        public void CloseConnection()
        {
            RunAndWait(new DisposeCommand());
            RunAndWait(new ExitCommand());
            Close();
        }
        


        /// <summary>
        /// FIFO for one category whose head is the command currently in flight; mergedCounters
        /// counts queued commands per positive MessageMergeId, and all access is under lockObj.
        /// </summary>
        public class CommandQueue
        {
            private object lockObj = new object();
            private Queue<BridgeCommand> commands = new Queue<BridgeCommand>();
            private Dictionary<int, int> mergedCounters = new Dictionary<int, int>();

            /// <summary>
            /// Removes the finished head, then skips commands whose merge id still has a later copy
            /// queued, so only the last of a merge group is sent. Example: [A, B(5), C(5), D] pops
            /// A, then B (counter 2 to 1), and returns C.
            /// </summary>
            public BridgeCommand PopAndPeekNextInQueue()
            {
                lock (lockObj)
                {
                    if (commands.Count > 0)
                    {
                        InternalPop(commands.Peek());
                    }

                    while (commands.Count > 0)
                    {
                        BridgeCommand next = commands.Peek();
                        if ((next.MessageMergeId <= 0) || (mergedCounters[next.MessageMergeId] == 1))
                        {
                            return next;
                        }
                        else
                        {
                            InternalPop(next);
                        }
                    }

                    return null;
                }
            }

            /// <summary>
            /// True tells the caller the queue was empty and the command must be started now;
            /// otherwise the completion of the head starts it.
            /// </summary>
            public bool AddToQueue(BridgeCommand command)
            {
                bool shouldRun = false;

                lock (lockObj)
                {
                    shouldRun = (commands.Count == 0);
                    commands.Enqueue(command);

                    IncreaseCounter(command.MessageMergeId);
                }
                
                return shouldRun;
            }


            public bool IsEmpty()
            {
                bool empty;
                
                lock (lockObj)
                {
                    empty = commands.Count == 0;
                }
                return empty;
            }

            private void InternalPop(BridgeCommand command)
            {
                // Counters track only ids above zero, so commands with id zero or less are never
                // merged.
                DecreaseCounter(command.MessageMergeId);
                commands.Dequeue();
            }

            private void IncreaseCounter(int id)
            {
                if (id > 0)
                {
                    int counter = 0;
                    if (!mergedCounters.TryGetValue(id, out counter))
                    {
                        // The first queued command of a merge group starts its counter at 1.
                        mergedCounters.Add(id, 1);
                    }
                    else
                    {
                        counter++;
                        mergedCounters[id] = counter;
                    }
                }
            }

            private void DecreaseCounter(int id)
            {
                if (id > 0)
                {
                    int counter = 0;
                    if (mergedCounters.TryGetValue(id, out counter))
                    {
                        counter--;
                        if (counter > 0)
                        {
                            mergedCounters[id] = counter;
                        }
                        else
                        {
                            // Removing the entry at zero keeps the map limited to ids that still
                            // have queued commands.
                            mergedCounters.Remove(id);
                        }
                    }
                        
                }
            }
        
        }




        /// <summary>
        /// State for one exchange with the server: the answer, the attachment count and whether
        /// communication failed.
        /// </summary>
        protected abstract class CommandHandler
        {

            protected BridgeCommandManager cmdManager;

            public CommandHandler(BridgeCommandManager cmdManager)
            {
                this.cmdManager = cmdManager;
            }

            

            public int NAttachments { get; set; }

            public CommandAnswer Answer { get; set; }

            public bool FatalError { get; set; }


            private int storedAttachments;

            /// <summary>
            /// Example: with NAttachments 2 this turns true after two zero-length chunks have been
            /// stored; with 0 it is true from the start.
            /// </summary>
            public bool AttachmentsStored
            {
                get
                {
                    return (NAttachments == storedAttachments);
                }
            }


            public void StoreAttachment(int ID, byte[] binaryData)
            {
                // Answer must already be set; the counter advances only on a zero-length chunk.
                Answer.StoreBinaryData(ID, binaryData);
                if (binaryData.Length == 0)
                {
                    storedAttachments++;
                }
            }


            public abstract void HandleAnswer();
        }




        protected class OutgoingCommandHandler : CommandHandler
        {
            /// <summary>
            /// Starts unset; HandleAnswer sets it, releasing the thread waiting after SendCommand.
            /// </summary>
            ManualResetEvent waitHandle = new ManualResetEvent(false);
            private CommandQueue commandQueue;
            public bool RunSynchronously { get; private set; }

            public BridgeCommand Command { get; private set; }

            public OutgoingCommandHandler(BridgeCommandManager cmdManager, bool sync, CommandQueue commandQueue, BridgeCommand command) : base(cmdManager)
            {
                RunSynchronously = sync;
                this.commandQueue = commandQueue;
                this.Command = command;
            }

            /// <summary>
            /// Blocks the client when needed, then sends either on this thread or on a
            /// BackgroundWorker that advances the queue when finished.
            /// </summary>
            public void Run()
            {
                bool block = Command.IsBlocking();
                string commandCategory = cmdManager.GetCommandCategory(Command);

                if (block)
                {
                    cmdManager.Block(Command, commandCategory, true);
                }

                // Clears any earlier answer so a stale one is not read back after the send.
                Command.Answer = null;

                if (RunSynchronously)
                {
                    bool checkedBlock = block;
                    try
                    {
                        cmdManager.SendCommand(this);
                        waitHandle.WaitOne();

                        if (block)
                        {
                            // Set as soon as the answer arrives, before processing, so waiting
                            // asynchronous blocking workers can proceed.
                            cmdManager.runningRunAndWaitHandle.Set();
                        }
                        
                        if (!FatalError)
                        {
                            cmdManager.ProcessCommandAnswer(Answer, Command, true);
                        }
                    }
                    finally
                    {
                        // The client is unblocked even when ProcessCommandAnswer throws.
                        if (checkedBlock)
                        {
                            cmdManager.Block(Command, commandCategory, false);
                        }
                    }
                }
                else
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    bool doRun = false;

                    worker.DoWork += delegate(object s, DoWorkEventArgs e)
                    {
                        // Decided on the worker thread; an unsendable command skips the send but
                        // still releases runAndWaitHandle and advances its queue.
                        doRun = Command.CommandIsSendable(cmdManager.disposeCommandSent);

                        if (doRun)
                        {
                            if (block)
                            {
                                // Holds back until a synchronous blocking send has received its
                                // answer.
                                cmdManager.runningRunAndWaitHandle.WaitOne();
                            }

                            cmdManager.SendCommand(this);
                            waitHandle.WaitOne();
                        }

                        if (block)
                        {
                            // Set whether or not the command was sent, so a RunAndWait waiting on
                            // it is not stuck.
                            cmdManager.runAndWaitHandle.Set();
                        }
                    };

                    worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs e)
                    {
                        bool checkedBlock = block;
                        try
                        {
                            if (e.Error != null)
                            {
                                // Rethrows the worker's error; the finally block still advances
                                // the queue first.
                                throw e.Error.GetBaseException();
                            }

                            if (doRun && !FatalError)
                            {
                                cmdManager.ProcessCommandAnswer(Answer, Command, false);
                            }
                        }
                        finally
                        {
                            // The next queued command is started before this command's client
                            // block is lifted.
                            if (commandQueue != null)
                            {
                                BridgeCommand nextInQueue = commandQueue.PopAndPeekNextInQueue();
                                if (nextInQueue != null)
                                {
                                    if (nextInQueue.IsBlocking())
                                    {
                                        cmdManager.runningRunAndWaitHandle.WaitOne();
                                    }
                                    
                                    cmdManager.Run(false, commandQueue, nextInQueue);
                                }
                                if (checkedBlock)
                                {
                                    cmdManager.Block(Command, commandCategory, false);
                                }
                            }
                            else if (checkedBlock)
                            {
                                cmdManager.Block(Command, commandCategory, false);
                            }

                            // Once every queue is idle, deferred responder commands get their
                            // turn.
                            if (cmdManager.AreAllQueuesEmpty())
                            {
                                cmdManager.RunCurrentEmptyQueuesCommands();
                            }
                        }
                    };

                    if (block)
                    {
                        // Reset before the worker starts, so a RunAndWait arriving right after
                        // this call already waits for it.
                        cmdManager.runAndWaitHandle.Reset();
                    }
                    worker.RunWorkerAsync(Command);
                }
            }


            public override void HandleAnswer()
            {
                waitHandle.Set();
            }
        }




        /// <summary>
        /// Handles commands pushed by the server; unless communication failed, the answer goes to
        /// every answer handler.
        /// </summary>
        protected class IncomingCommandHandler : CommandHandler
        {

            public IncomingCommandHandler(BridgeCommandManager cmdManager)
                : base(cmdManager)
            {
            }


            public override void HandleAnswer()
            {
                if (!FatalError)
                {
                    cmdManager.ProcessServerCommand(Answer);
                }
            }
        }
    }

}
