// Stands in for the in-process JVM host JavaBridge.JavaBridge, which runs the server inside the desktop process
// and talks to JavaBridgeCommandManager over two named pipes. Initialize starts the server stand-in
// (stubs/Server: Server.exe, beside the client's assemblies in exeDir) in this process on the pipes of
// pipeName; ExitJava stops it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace JavaBridge
{
    public class JavaBridge
    {
        private static Type server;

        public static void Initialize(string csRoot, string exeDir, string pipeName, List<string> jvmProperties, bool debug, bool devPlugins)
        {
            server = Assembly.LoadFrom(Path.Combine(exeDir, "Server.exe")).GetType("Server.ServerHost", true);
            server.GetMethod("StartPipes").Invoke(null, new object[] { pipeName });
        }

        public static void ExitJava()
        {
            if (server != null)
                server.GetMethod("Stop").Invoke(null, null);
        }
    }
}
