// Stand-in for the OLE structured storage that the Inventor API hands out as a document's private storage. The
// add-in casts it to its own declaration of the OLE IStorage interface, so the stand-in answers through a remoting
// proxy that accepts any interface and serves the calls by name; the streams are kept in memory.
using System;
using System.Collections.Generic;
using System.IO;

using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Inventor
{
    internal class PrivateStorage : RealProxy, IRemotingTypeInfo
    {
        readonly Dictionary<string, byte[]> streams;

        internal PrivateStorage(Dictionary<string, byte[]> streams) : base(typeof(MarshalByRefObject)) { this.streams = streams; }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o) { return true; }

        /// <summary>Serves CreateStream(name, mode, reserved, reserved, out IStream), OpenStream(name, reserved, mode,
        /// reserved, out IStream) and Commit(flags).</summary>
        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            switch (call.MethodName)
            {
                case "CreateStream":
                    streams[(string)args[0]] = new byte[0];
                    args[4] = new MemoryComStream(streams, (string)args[0]);
                    break;
                case "OpenStream":
                    if (!streams.ContainsKey((string)args[0]))
                    {
                        return new ReturnMessage(new FileNotFoundException("No stream named " + args[0]), call);
                    }
                    args[4] = new MemoryComStream(streams, (string)args[0]);
                    break;
                case "Commit":
                    break;
                default:
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
            return new ReturnMessage(null, args, args.Length, call.LogicalCallContext, call);
        }
    }

    /// <summary>A stream of a private storage; what is written reaches the storage on Commit.</summary>
    internal class MemoryComStream : IStream
    {
        readonly Dictionary<string, byte[]> streams;
        readonly string name;
        readonly MemoryStream data;

        internal MemoryComStream(Dictionary<string, byte[]> streams, string name)
        {
            this.streams = streams;
            this.name = name;
            data = new MemoryStream();
            data.Write(streams[name], 0, streams[name].Length);
            data.Position = 0;
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = data.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt32(pcbRead, read);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            data.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt32(pcbWritten, cb);
        }

        public void Commit(int grfCommitFlags) { streams[name] = data.ToArray(); }

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG { pwcsName = name, cbSize = data.Length, type = 2 };
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long position = data.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt64(plibNewPosition, position);
        }

        public void SetSize(long libNewSize) { data.SetLength(libNewSize); }
        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
        public void Revert() { }
        public void LockRegion(long libOffset, long cb, int dwLockType) { }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
        public void Clone(out IStream ppstm) { ppstm = new MemoryComStream(streams, name); }
    }
}
