// Placeholder for the in-process JVM host JavaBridge.JavaBridge (it runs the server inside the desktop
// process and talks to JavaBridgeCommandManager over two named pipes). It lets 001 compile; the host
// itself is not written here and both members throw.
using System;
using System.Collections.Generic;

namespace JavaBridge
{
    public class JavaBridge
    {
        public static void Initialize(string csRoot, string exeDir, string pipeName, List<string> jvmProperties, bool debug, bool devPlugins)
        {
            throw new NotImplementedException("JavaBridge.Initialize");
        }

        public static void ExitJava()
        {
            throw new NotImplementedException("JavaBridge.ExitJava");
        }
    }
}
