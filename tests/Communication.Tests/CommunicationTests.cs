using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Communication.Util;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.CommunicationUtil;
using Rennetor.Util;
using Xunit;

public class CommunicationTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "commtests" + Guid.NewGuid().ToString("N"));

    public CommunicationTests()
    {
        Directory.CreateDirectory(dir);
        SystemUtil.SetProperty("cs.prefsdir", dir);
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ServiceCommandIsWrittenAsXml()
    {
        var parameters = new Dictionary<string, object> { { "version", "5.1" }, { "description", "Mine" }, { "applicationid", "app1" }, { "username", "ann" } };
        XElement x = XElement.Parse(new ServiceCommand(parameters, new[] { ServiceCommand.START_RENNETOR_SERVER_COMMAND }).ToCommandString());

        Assert.Equal("RENNETOR", x.Name.LocalName);
        Assert.Equal("SERVICE", (string)x.Attribute("type"));
        Assert.Equal("true", (string)x.Attribute("blocking"));
        Assert.Equal("40", LoopbackServer.Param(x, "operationid"));
        Assert.Equal("Mine", LoopbackServer.Param(x, "description"));
        Assert.Equal("ann", LoopbackServer.Param(x, "username"));
        Assert.Empty(parameters);
    }

    [Fact]
    public void ServerAnswerXamlIsParsedIntoSessionInfo()
    {
        var server = new LoopbackServer();
        Assert.Equal(ClientType.CLIENTTYPE_CAD, server.Connect(ClientType.CLIENTTYPE_CAD));
        Assert.Equal("CLIENTTYPE_CAD", server.ClientTypeName);
        server.Answer = c => Tuple.Create("<CommandAnswer " + LoopbackServer.NS + " SessionToken=\"s1\" ServiceAnswer=\"SUCCESS\" Jsonmap='{}"
            + "{\"operationid\":\"80\",\"canredirect\":\"TRUE\",\"cantunnel\":\"FALSE\",\"availableservers\":[\"ws://h:1\",\"ws://h:2\"],"
            + "\"availableserverdescriptions\":[\"one\",\"two\"],\"currentserveruri\":\"ws://h:2\"}'/>", (byte[])null);

        var answer = server.RunAndWait(new ServiceCommand(new Dictionary<string, object>(), new[] { ServiceCommand.GET_SESSION_INFO }));
        Assert.Empty(server.Errors);
        server.handleServiceAnswer(answer);

        Assert.Equal("s1", server.SessionToken);
        Assert.Equal(new List<string> { "ws://h:1", "ws://h:2" }, server.SessionInfo["availableServers"]);
        Assert.Equal(true, server.SessionInfo["canRedirect"]);
        Assert.Equal("ws://h:2", server.SessionInfo["currentServerUri"]);
        Assert.Empty(server.Errors);
    }

    [Fact]
    public void FileIsSavedAndReadBackInBlocks()
    {
        var fileManager = new FileManager();
        var server = new LoopbackServer(new CommonCommandAnswerHandler(fileManager, new CadOperation(null)));
        fileManager.CommandManager = server;
        byte[] content = Enumerable.Range(0, 1500000).Select(i => (byte)(i * 7)).ToArray();
        var blocks = new Queue<byte[]>(new[] { content.Take(1000000).ToArray(), content.Skip(1000000).ToArray() });
        server.Answer = c => LoopbackServer.Param(c, "Operation") == "SAVE_FILE" && blocks.Count > 0
            ? Tuple.Create("<CommandAnswer " + LoopbackServer.NS + "><CommandAnswer.FileTransfer><NFileDataBlock BinaryID=\"1\"/></CommandAnswer.FileTransfer></CommandAnswer>", blocks.Dequeue())
            : Tuple.Create("<CommandAnswer " + LoopbackServer.NS + "/>", (byte[])null);
        string path = Path.Combine(dir, "model.bin");

        server.SendServerCommand(1001, "<CommandAnswer " + LoopbackServer.NS + "><CommandAnswer.FileTransfer><NSaveFile ClientPath=\"" + path + "\" ServerPath=\"srv/model.bin\"/></CommandAnswer.FileTransfer></CommandAnswer>");
        server.WaitFor(c => LoopbackServer.Param(c, "Operation") == "SAVE_FILE" && LoopbackServer.Param(c, "Done") == "true");
        Assert.Equal(content, File.ReadAllBytes(path));

        server.SendServerCommand(1002, "<CommandAnswer " + LoopbackServer.NS + "><CommandAnswer.FileTransfer><NGetExistingFile ClientPath=\"" + path + "\" ServerPath=\"srv/copy.bin\"/></CommandAnswer.FileTransfer></CommandAnswer>");
        server.WaitFor(c => LoopbackServer.Param(c, "Operation") == "GET_EXISTING_FILE" && LoopbackServer.Param(c, "Done") == "true");
        var sent = server.Received.Where(c => LoopbackServer.Param(c, "Operation") == "GET_EXISTING_FILE").ToList();
        Assert.Equal(3, sent.Count);
        Assert.Equal(content, sent.SelectMany(c => Convert.FromBase64String((string)c.Element("Attachment"))).ToArray());
        Assert.Equal("srv/copy.bin", LoopbackServer.Param(sent[0], "ServerPath"));
    }

    [Fact]
    public void ExcelSheetIsWrittenAndReadBack()
    {
        string data = Path.Combine(dir, "data.txt");
        string book = Path.Combine(dir, "book.xlsx");
        string read = Path.Combine(dir, "read.txt");
        File.WriteAllLines(data, new[] { "x\t1.5", "y\t2" });

        ExcelUtil.WriteExcelSheet(data, book, "Results", "B2", true);
        ExcelUtil.ReadExcelSheet(read, book, "Results", "B2");

        Assert.Equal(new[] { "x\t1.5", "y\t2" }, File.ReadAllLines(read));
        Assert.True(ExcelUtil.HasExcel());
        var e = Assert.Throws<CsException>(() => ExcelUtil.WriteExcelSheet(data, book, "Results", "C3", false));
        Assert.Equal(Tuple.Create("Filename", book), e.ParameterPairs[0][0]);
    }

    [Fact]
    public void CadQueryReachesTheInterfaceLibrary()
    {
        string lib = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../033_BidirectionalServiceReference/bin/Debug/BidirectionalServiceReference.dll"));
        string testRoot = Path.Combine(SystemUtil.GetCsRoot(), "test");
        Assert.False(Directory.Exists(testRoot));
        string plugins = Path.Combine(testRoot, "ext", "plug-ins");
        string arch = Path.Combine(plugins, "revit", SystemUtil.GetArch());
        Directory.CreateDirectory(arch);
        try
        {
            File.Copy(lib, Path.Combine(arch, "llrevit.dll"));
            File.Copy(lib + ".config", Path.Combine(arch, "llrevit.dll.config"));
            var cadOperation = new CadOperation(null);
            var server = new LoopbackServer(new CommonCommandAnswerHandler(new FileManager(), cadOperation));
            cadOperation.CommandManager = server;

            server.SendServerCommand(1003, "<CommandAnswer " + LoopbackServer.NS + "><CommandAnswer.CadOperation><NQueryCadFeatureVersion LinkName=\"LiveLinkRevit\" CadFeature=\"getGeomUnit\"/></CommandAnswer.CadOperation></CommandAnswer>");

            XElement reply = server.WaitFor(c => (string)c.Attribute("type") == "CADOPERATIONREPLY");
            Assert.Equal("QUERY_CAD_FEATURE_VERSION", LoopbackServer.Param(reply, "Operation"));
            Assert.Null(LoopbackServer.Param(reply, "Error"));
            Assert.Equal("true", LoopbackServer.Param(reply, "HasResult"));
            Assert.Equal("2", LoopbackServer.Param(reply, "Result"));
        }
        finally
        {
            Directory.Delete(testRoot, true);
        }
    }
}
