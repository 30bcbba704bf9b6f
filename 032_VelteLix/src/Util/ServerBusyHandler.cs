/*
 * Holds a timeout, long.MaxValue by default, and two virtual hooks that do nothing until a
 * subclass overrides them.
 */
using System;

namespace VelteLix.Util {
    public class ServerBusyHandler {
        public long TimeOut { get; private set; }

        public ServerBusyHandler() : this(long.MaxValue) { }
        public ServerBusyHandler(long timeOut) { TimeOut = timeOut; }

        public virtual void PreWaitForServer(String hostName, String userName) { }
        public virtual void PostWaitForServer(bool serverStillBusy) { }
    }
}
