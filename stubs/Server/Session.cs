// Stands in for the server's end of one client connection: it reads the client's messages (the binary protocol of
// 001's ChannelBasedCommandManager), answers every command with a CommandAnswer written as XAML, and sends the
// client server commands: a FileTransfer to fetch or deliver a file at a client path, a CadOperation to reach
// the CAD program on the client's machine.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Rennetor.Util;

namespace Server
{
    class Session
    {
        private static readonly XNamespace NS = "clr-namespace:Rennetor.NData;assembly=Rennetor";
        private const int Timeout = 60000;

        private readonly ServerHost host;
        private readonly Action<byte[]> send;
        private readonly Dictionary<int, Pending> pending = new Dictionary<int, Pending>();
        private readonly Dictionary<string, Transfer> transfers = new Dictionary<string, Transfer>();
        private readonly BlockingCollection<XElement> cadReplies = new BlockingCollection<XElement>();
        private string token;
        private bool authenticated;
        private int lastServerCommand = 1000000;

        private class Pending
        {
            public XElement Command;
            public int Open;
            public readonly Dictionary<string, MemoryStream> Attachments = new Dictionary<string, MemoryStream>();
        }

        private class Transfer
        {
            public readonly MemoryStream Data = new MemoryStream();
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public string Error;
        }

        public Session(ServerHost host, Action<byte[]> send)
        {
            this.host = host;
            this.send = send;
        }

        public void Receive(byte[] message)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message), Encoding.UTF8);
            switch (reader.ReadInt32())
            {
                case 1:     // open: "WINDOWS", the client type; an application server opens as a service
                    Send(w => w.Write(host.AppServer ? 103 : 102));
                    break;
                case 2:     // a command, its attachments follow
                    int attachments = reader.ReadInt32();
                    Pending command = new Pending { Command = XElement.Parse(ReadString(reader)), Open = attachments };
                    if (attachments == 0)
                        Dispatch(command);
                    else
                        lock (pending)
                            pending[(int)command.Command.Attribute("commandID")] = command;
                    break;
                case 3:     // attachment blocks, each attachment ends with an empty block
                    int id = reader.ReadInt32();
                    Pending p;
                    lock (pending)
                        p = pending[id];
                    while (reader.ReadByte() == 0)
                    {
                        string tag = ReadString(reader);
                        byte[] block = reader.ReadBytes(reader.ReadInt32());
                        if (!p.Attachments.ContainsKey(tag))
                            p.Attachments[tag] = new MemoryStream();
                        p.Attachments[tag].Write(block, 0, block.Length);
                        if (block.Length == 0 && --p.Open == 0)
                        {
                            lock (pending)
                                pending.Remove(id);
                            Dispatch(p);
                        }
                    }
                    break;
                case 100:   // the client could not send an attachment
                    lock (pending)
                        pending.Remove(reader.ReadInt32());
                    break;
                case 110:   // locked?
                    Send(w => w.Write(112));
                    break;
            }
        }

        private void Dispatch(Pending command)
        {
            Thread thread = new Thread(() => Answer(command));
            thread.IsBackground = true;
            thread.Start();
        }

        private void Answer(Pending command)
        {
            XElement c = command.Command;
            int id = (int)c.Attribute("commandID");
            Tuple<XElement, byte[]> answer;
            try
            {
                answer = Handle(c, command.Attachments.ToDictionary(a => a.Key, a => a.Value.ToArray()));
            }
            catch (Exception e)
            {
                string message = e is ServerException ? e.Message : e.GetType().Name + ": " + e.Message;
                answer = Tuple.Create(Answer(Property("Exception", new XElement(NS + "NException",
                    new XAttribute("Message", message), new XAttribute("RennetorError", true)))), (byte[])null);
            }
            Send(w =>
            {
                w.Write((string)c.Attribute("type") == "SERVICE" ? 15 : 11);
                w.Write(id);
                w.Write(answer.Item2 == null ? 0 : 1);
                WriteString(w, answer.Item1.ToString(SaveOptions.DisableFormatting));
            });
            if (answer.Item2 != null)
                Send(w =>
                {
                    w.Write(12);
                    w.Write(id);
                    w.Write(1);
                    w.Write(answer.Item2.Length);
                    w.Write(answer.Item2);
                    w.Write(1);
                    w.Write(0);
                });
        }

        private Tuple<XElement, byte[]> Handle(XElement c, Dictionary<string, byte[]> attachments)
        {
            switch ((string)c.Attribute("type"))
            {
                case "CONNECT":
                    token = Guid.NewGuid().ToString("N");
                    return Tuple.Create(Answer(new XAttribute("SessionToken", token)), (byte[])null);
                case "AUTHENTICATE":
                    if (host.Password != null && Param(c, "Hash") != Hash(token, new string(SecurityUtil.Encrypt(host.Password.ToCharArray()))))
                        throw new ServerException("Wrong_username_or_password");
                    authenticated = true;
                    break;
                case "SERVICE":
                    return Tuple.Create(Service(c), (byte[])null);
                case "INITIALIZE_GRAPHICS":     // connected and active: the graphics are up
                    if (Param(c, "Step") == "0")
                        return Tuple.Create(Answer(new XAttribute("GraphicsInitFinished", "True")), (byte[])null);
                    break;
                case "APIUTILMETHOD":
                case "APIMETHOD":
                case "LISTITERATORCSHARP":
                    if (host.Password != null && !authenticated)
                        throw new ServerException("Not_authorized");
                    return Api(c, attachments);
                case "FILETRANSFER":
                    return FileTransfer(c, attachments);
                case "CADOPERATIONREPLY":
                    cadReplies.Add(c);
                    break;
            }
            return Tuple.Create(Answer(), (byte[])null);
        }

        private static string Hash(string sessionToken, string passwordHash)
        {
            return Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(sessionToken + passwordHash)));
        }

        private XElement Service(XElement c)
        {
            string op = Param(c, "operationid");
            string uri = Json(host.Uri);
            StringBuilder json = new StringBuilder("{\"operationid\":\"" + op + "\"");
            switch (op)
            {
                case "40":  // starts a server: its uri holds the list of uris to connect to
                    json.Append(",\"uri\":" + Json("{\"uris\":[" + Json(ServerHost.StartWebSocket(0, host.Password).Uri) + "]}")
                        + ",\"description\":" + Json(Param(c, "description") ?? ""));
                    break;
                case "80":  // no applications of its own: an empty folder
                    json.Append(",\"canredirect\":\"FALSE\",\"cantunnel\":\"FALSE\",\"availableservers\":[" + uri
                        + "],\"availableserverdescriptions\":[\"Stand-in server\"],\"currentserveruri\":" + uri
                        + ",\"applications\":{\"id\":\"\",\"isfolder\":\"TRUE\",\"children\":{}}");
                    break;
                case "110":
                    json.Append(",\"applicationid\":" + Json(Param(c, "name") ?? ""));
                    break;
            }
            return Answer(new XAttribute("ServiceAnswer", "SUCCESS"), new XAttribute("Jsonmap", "{}" + json + "}"));
        }

        private static string Json(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private Tuple<XElement, byte[]> Api(XElement c, Dictionary<string, byte[]> attachments)
        {
            ModelStore store = host.Store;
            object result;
            Type type;
            if ((string)c.Attribute("type") == "LISTITERATORCSHARP")
            {
                result = store.Next(store.Find(int.Parse(Param(c, "ObjectID"))), int.Parse(Param(c, "OrigSize")), int.Parse(Param(c, "Item")));
                type = typeof(int);
            }
            else
            {
                Entity self = (string)c.Attribute("type") == "APIUTILMETHOD" ? store.Root : store.Find(int.Parse(Param(c, "ObjectID")));
                byte[] args;
                attachments.TryGetValue("Arguments", out args);
                result = store.Call(this, self, Param(c, "Method"), store.Arguments(args), out type);
            }
            Entity entity = result as Entity;
            if (entity != null)
                return Tuple.Create(Answer(Property("APIReturnValue", new XElement(NS + "NAPIReturnValue",
                    new XAttribute("ClassName", ModelStore.ClassName(entity)), new XAttribute("ModelID", entity.ModelID),
                    new XAttribute("ObjectID", entity.ObjectID)))), (byte[])null);
            return Tuple.Create(Answer(Property("APIReturnValue", new XElement(NS + "NAPIReturnValue", new XAttribute("BinaryID", 1)))),
                ModelStore.Reply(result, type));
        }

        private Tuple<XElement, byte[]> FileTransfer(XElement c, Dictionary<string, byte[]> attachments)
        {
            Transfer transfer;
            lock (transfers)
                transfers.TryGetValue(Param(c, "ServerPath") ?? Param(c, "ClientPath") ?? "", out transfer);
            if (transfer != null)
            {
                if (Param(c, "Error") != null)
                    transfer.Error = Param(c, "Error");
                else if (Param(c, "Operation") == "GET_EXISTING_FILE")
                    transfer.Data.Write(attachments["Data"], 0, attachments["Data"].Length);
                else if (Param(c, "Operation") == "SAVE_FILE" && Param(c, "Done") == null)
                {
                    byte[] block = new byte[Math.Min(int.Parse(Param(c, "BlockSize")), transfer.Data.Length - transfer.Data.Position)];
                    transfer.Data.Read(block, 0, block.Length);
                    if (block.Length > 0)
                        return Tuple.Create(Answer(Property("FileTransfer", new XElement(NS + "NFileDataBlock", new XAttribute("BinaryID", 1)))), block);
                }
                if (Param(c, "Done") == "true")
                    transfer.Done.Set();
            }
            return Tuple.Create(Answer(), (byte[])null);
        }

        /// <summary>Has the client write data to a file at its path.</summary>
        public void SendFile(string clientPath, byte[] data)
        {
            Transfer transfer = new Transfer();
            transfer.Data.Write(data, 0, data.Length);
            transfer.Data.Position = 0;
            Exchange(transfer, "NSaveFile", clientPath);
        }

        /// <summary>Has the client send the file at its path.</summary>
        public byte[] GetFile(string clientPath)
        {
            Transfer transfer = new Transfer();
            Exchange(transfer, "NGetExistingFile", clientPath);
            return transfer.Data.ToArray();
        }

        private void Exchange(Transfer transfer, string operation, string clientPath)
        {
            string serverPath = "transfer" + Interlocked.Increment(ref lastServerCommand);
            lock (transfers)
            {
                transfers[serverPath] = transfer;
                transfers[clientPath] = transfer;
            }
            try
            {
                SendServerCommand(Property("FileTransfer", new XElement(NS + operation,
                    new XAttribute("ClientPath", clientPath), new XAttribute("ServerPath", serverPath))));
                if (!transfer.Done.WaitOne(Timeout))
                    throw new ServerException("The_client_did_not_answer");
                if (transfer.Error != null)
                    throw new ServerException(transfer.Error);
            }
            finally
            {
                lock (transfers)
                {
                    transfers.Remove(serverPath);
                    transfers.Remove(clientPath);
                }
            }
        }

        /// <summary>
        /// Imports a feature from the CAD program on the client's machine: asks its CAD interface (named by the
        /// link) for its export version and units and has it export the geometry; keeps what comes back.
        /// </summary>
        public void ImportFromCad(Entity feature, string link)
        {
            XElement reply = Cad(new XElement(NS + "NQueryCadFeatureVersion", new XAttribute("LinkName", link), new XAttribute("CadFeature", "exportModel")));
            feature.Props["cadversion"] = int.Parse(Param(reply, "Result"));
            string[] units = Params(Cad(new XElement(NS + "NGetCadGeomUnits", new XAttribute("LinkName", link))), "Result");
            feature.Props["lengthunit"] = units[0];
            feature.Props["angleunit"] = units[1];
            // Result is the string matrix {unit, ids file, file, name, file, name, ...}, {warnings}
            string[] result = Params(Cad(new XElement(NS + "NExportFromCad", new XAttribute("LinkName", link), new XAttribute("CadIdsFilePath", ""),
                new XAttribute("NeedAllBodies", true), new XAttribute("ObjectTypeFilter", -1), new XAttribute("AssocFlags", -1))), "Result");
            string[] exported = result.Skip(1 + int.Parse(result[0])).Take(int.Parse(result[1])).ToArray();
            feature.Props["files"] = exported.Where((s, i) => i >= 2 && i % 2 == 0).ToArray();
        }

        private XElement Cad(XElement operation)
        {
            SendServerCommand(Property("CadOperation", operation));
            XElement reply;
            if (!cadReplies.TryTake(out reply, Timeout))
                throw new ServerException("The_client_did_not_answer");
            if (Param(reply, "Error") != null)
                throw new ServerException(Param(reply, "Error"));
            if (Param(reply, "HasResult") != "true")
                throw new ServerException("No_CAD_interface " + (string)operation.Attribute("LinkName"));
            return reply;
        }

        private void SendServerCommand(XElement content)
        {
            int id = Interlocked.Increment(ref lastServerCommand);
            Send(w =>
            {
                w.Write(13);
                w.Write(id);
                w.Write(0);
                WriteString(w, Answer(content).ToString(SaveOptions.DisableFormatting));
            });
        }

        private static XElement Answer(params object[] content)
        {
            return new XElement(NS + "CommandAnswer", content);
        }

        private static XElement Property(string name, XElement value)
        {
            return new XElement(NS + ("CommandAnswer." + name), value);
        }

        private static string Param(XElement c, string name)
        {
            string[] values = Params(c, name);
            return values == null ? null : values.FirstOrDefault();
        }

        private static string[] Params(XElement c, string name)
        {
            XElement p = c.Element(name);
            return p == null ? null : p.Elements("string").Select(s => s.Value).ToArray();
        }

        private void Send(Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            write(new BinaryWriter(stream));
            send(stream.ToArray());
        }

        private static string ReadString(BinaryReader reader)
        {
            return Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
        }

        private static void WriteString(BinaryWriter writer, string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }
    }
}
