/*
 * Stands in for the channel under ChannelBasedCommandManager. SendMessage parses each frame the
 * client sends: a handshake frame, a command frame, or data frames that carry attachments. A
 * finished command is answered with Answer's XAML and optional bytes, fed back through
 * HandleReceivedMessage as if a server had sent it. Commands that have attachments are kept in
 * pending until their empty closing block arrives. Tests read Received and wait on it with
 * WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Rennetor.Command;
using Rennetor.Communication;

// The server's end of the channel, in memory: it answers each client command with the XAML
// that Answer returns (and its attachment), and sends server commands to the client.
class LoopbackServer : ChannelBasedCommandManager
{
    /// <summary>
    /// XML namespace attribute that the tests put on every CommandAnswer they build.
    /// </summary>
    public const string NS = "xmlns=\"clr-namespace:Rennetor.NData;assembly=Rennetor\"";
    public string ClientTypeName;
    public readonly List<XElement> Received = new List<XElement>();   // client commands, with <Attachment> holding the data in base64
    /// <summary>
    /// By default every command gets an empty CommandAnswer and no attachment.
    /// </summary>
    public Func<XElement, Tuple<string, byte[]>> Answer = c => Tuple.Create("<CommandAnswer " + NS + "/>", (byte[])null);
    public readonly ErrorRecorder Errors;
    /// <summary>
    /// Both are keyed by commandID: the command waiting for its attachment, and the bytes collected
    /// for it so far.
    /// </summary>
    private readonly Dictionary<int, XElement> pending = new Dictionary<int, XElement>();
    private readonly Dictionary<int, MemoryStream> data = new Dictionary<int, MemoryStream>();

    public LoopbackServer(params ICommandAnswerHandler[] handlers) : this(new ErrorRecorder(), handlers) { }

    private LoopbackServer(ErrorRecorder errors, ICommandAnswerHandler[] handlers) : base(false, handlers, errors, errors)
    {
        Errors = errors;
    }

    public ClientType Connect(ClientType type) { return InitializeConnection(type); }

    /// <summary>
    /// Frame type 13, the id, zero attachments, and then the XAML, handed to the base class as if
    /// it had been received.
    /// </summary>
    public void SendServerCommand(int id, string xaml)
    {
        MemoryStream s = new MemoryStream();
        Int(s, 13); Int(s, id); Int(s, 0); Str(s, xaml);
        HandleReceivedMessage(s.ToArray());
    }

    /// <summary>
    /// Polls every 50 ms up to 600 times, which is about 30 seconds, before giving up.
    /// </summary>
    public XElement WaitFor(Func<XElement, bool> match)
    {
        for (int i = 0; i < 600; i++)
        {
            lock (Received)
            {
                XElement c = Received.FirstOrDefault(match);
                if (c != null) return c;
            }
            Thread.Sleep(50);
        }
        throw new TimeoutException("No such command from the client");
    }

    /// <summary>
    /// Returns the text of the &lt;string&gt; child of the named element, or null when the element
    /// is missing.
    /// </summary>
    public static string Param(XElement c, string name)
    {
        XElement p = c.Element(name);
        return p == null ? null : (string)p.Element("string");
    }

    protected override void SendMessage(byte[] bytes, int len)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(bytes, 0, len), Encoding.UTF8);
        int type = r.ReadInt32();
        XElement done = null;
        lock (pending)
        {
            // The handshake frame carries two strings, of which the second is the client type
            // name. The reply is the four bytes of the integer 102.
            if (type == 1)
            {
                ReadStr(r);
                ClientTypeName = ReadStr(r);
                HandleReceivedMessage(BitConverter.GetBytes(102));
                return;
            }
            if (type == 2)
            {
                int attachments = r.ReadInt32();
                XElement c = XElement.Parse(ReadStr(r));
                // A command without attachments is answered at once. Otherwise it waits in pending
                // for its data frames.
                if (attachments == 0) done = c;
                else { pending[(int)c.Attribute("commandID")] = c; data[(int)c.Attribute("commandID")] = new MemoryStream(); }
            }
            else if (type == 3)
            {
                int id = r.ReadInt32();
                // Each block is preceded by a zero byte and a string. An empty block ends the
                // attachment, which is then added to the command as base64.
                while (r.ReadByte() == 0)
                {
                    ReadStr(r);
                    byte[] block = r.ReadBytes(r.ReadInt32());
                    data[id].Write(block, 0, block.Length);
                    if (block.Length == 0)
                    {
                        done = pending[id];
                        done.Add(new XElement("Attachment", Convert.ToBase64String(data[id].ToArray())));
                    }
                }
            }
        }
        if (done != null)
        {
            // Answer runs before the command is added to Received, so a command that WaitFor finds
            // has already been answered.
            Tuple<string, byte[]> answer = Answer(done);
            lock (Received) Received.Add(done);
            int id = (int)done.Attribute("commandID");
            MemoryStream s = new MemoryStream();
            Int(s, 11); Int(s, id); Int(s, answer.Item2 == null ? 0 : 1); Str(s, answer.Item1);
            HandleReceivedMessage(s.ToArray());
            if (answer.Item2 != null)
            {
                s = new MemoryStream();
                // Frame type 12 carries the answer's bytes as a single block, followed by closing
                // fields.
                Int(s, 12); Int(s, id); Int(s, 1); Int(s, answer.Item2.Length); s.Write(answer.Item2, 0, answer.Item2.Length); Int(s, 1); Int(s, 0);
                HandleReceivedMessage(s.ToArray());
            }
        }
    }

    private static string ReadStr(BinaryReader r) { return Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())); }
    private static void Int(MemoryStream s, int v) { s.Write(BitConverter.GetBytes(v), 0, 4); }
    private static void Str(MemoryStream s, string v) { byte[] b = Encoding.UTF8.GetBytes(v); Int(s, b.Length); s.Write(b, 0, b.Length); }

    /// <summary>
    /// With no real connection, these overrides do nothing, except that an init failure is raised
    /// as a plain exception.
    /// </summary>
    protected override void ThrowInitFailException(string msg) { throw new Exception(msg); }
    protected override void WaitUntilConnected() { }
    protected override void ServerClose() { }
    public override void Close() { }
}

/// <summary>
/// Serves as both the client blocker and the error handler passed to the base class, collecting
/// every reported exception under a lock.
/// </summary>
class ErrorRecorder : List<Exception>, IClientBlocker, ICommunicationErrorHandler
{
    public void Block(BridgeCommand command, bool block) { }
    public void HandleLicenseExpired(string url) { }
    public void HandleException(Exception ex) { lock (this) Add(ex); }
}
