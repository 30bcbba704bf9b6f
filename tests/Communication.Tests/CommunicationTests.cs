/*
 * Tests of the client's command layer. The first three tests build ServiceCommand and
 * BridgeCommand XML directly. The tests that follow run commands against LoopbackServer: session
 * info parsing, the rejection of foreign XAML types, block-wise file save and upload, Excel round
 * trips, and CAD queries. The CAD test installs a library twice under the test root and answers
 * one copy through a self-hosted HTTP service. Each test gets its own temporary prefs folder,
 * which is set as a system property in the constructor and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Xml.Linq;
using Communication.Util;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.CommunicationUtil;
using Rennetor.Util;
using Xunit;

public class CommunicationTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for every test, so every test gets a fresh folder.
    /// </summary>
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
        // Asserts at the end show that the command takes the given parameters out of the
        // dictionary, leaving it empty.
        XElement x = XElement.Parse(new ServiceCommand(parameters, new[] { ServiceCommand.START_RENNETOR_SERVER_COMMAND }).ToCommandString());

        Assert.Equal("RENNETOR", x.Name.LocalName);
        Assert.Equal("SERVICE", (string)x.Attribute("type"));
        Assert.Equal("true", (string)x.Attribute("blocking"));
        Assert.Equal("40", LoopbackServer.Param(x, "operationid"));
        Assert.Equal("Mine", LoopbackServer.Param(x, "description"));
        Assert.Equal("ann", LoopbackServer.Param(x, "username"));
        Assert.Empty(parameters);

        // The password is passed as a char array. The three command constants together select
        // subcommand 20 and command target 10.
        XElement admin = XElement.Parse(new ServiceCommand(new Dictionary<string, object> { { "user", "ann" }, { "password", "pw".ToCharArray() } },
            new[] { ServiceCommand.ADMIN_COMMAND, ServiceCommand.ADMIN_COMMAND_UPDATE, ServiceCommand.ADMIN_COMMAND_TARGET_USER }).ToCommandString());
        Assert.Equal("20", LoopbackServer.Param(admin, "subcommandid"));
        Assert.Equal("10", LoopbackServer.Param(admin, "commandtarget"));
    }

    [Fact]
    public void NullRowOfADoubleArrayParameterIsSentAsMinusOne()
    {
        // Expected output: 2 rows, -1 for the null row, 1 row in the next entry, 1 value in that
        // row, and the value 2.
        XElement x = XElement.Parse(new BridgeCommand(BridgeCommand.CommandType.INITIALIZE_GRAPHICS)
            .AddParameter("Vals", new double[][][] { null, new[] { new double[] { 2 } } }).ToCommandString());
        Assert.Equal(new[] { "2", "-1", "1", "1", "2" }, x.Element("Vals").Elements("string").Select(e => (string)e));
    }

    [Fact]
    public void DoubleParametersAreSentWithAPointUnderAnyCulture()
    {
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // Under de-DE a number is normally formatted with a comma. The culture is restored in
        // finally because it belongs to the thread and would affect later tests.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            XElement x = XElement.Parse(new BridgeCommand(BridgeCommand.CommandType.INITIALIZE_GRAPHICS).AddParameter("Value", 2.5)
                .AddParameter("Row", new[] { 0.5 }).AddParameter("Rows", new[] { new[] { 1.5 } }).ToCommandString());
            Assert.Equal("2.5", LoopbackServer.Param(x, "Value"));
            Assert.Equal("0.5", LoopbackServer.Param(x, "Row"));
            Assert.Equal("1.5", (string)x.Element("Rows").Elements("string").Last());
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ServerAnswerXamlIsParsedIntoSessionInfo()
    {
        // Connect returns the client type the handshake settled on. The name comes from the
        // handshake frame that LoopbackServer parses.
        var server = new LoopbackServer();
        Assert.Equal(ClientType.CLIENTTYPE_CAD, server.Connect(ClientType.CLIENTTYPE_CAD));
        Assert.Equal("CLIENTTYPE_CAD", server.ClientTypeName);
        // The JSON keys are in lower case with string flags such as "TRUE". The asserts below show
        // them mapped to camel-case SessionInfo keys, with canredirect becoming a boolean and the
        // server list becoming a list of strings.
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
    public void AnswerCreatesNoTypeOutsideTheAnswerTypes()
    {
        var server = new LoopbackServer();
        // The XAML names a type from this test assembly. If it were built, OtherType's constructor
        // would set Created, so the test expects no construction and an error instead.
        server.SendServerCommand(1000, "<CommandAnswer " + LoopbackServer.NS + " xmlns:t=\"clr-namespace:;assembly=Communication.Tests\">"
            + "<CommandAnswer.MainWindows><t:OtherType/></CommandAnswer.MainWindows></CommandAnswer>");
        Assert.False(OtherType.Created);
        Assert.NotEmpty(server.Errors);
    }

    [Fact]
    public void FileIsSavedAndReadBackInBlocks()
    {
        // The file manager and the server refer to each other: the answer handler writes through
        // the file manager, which sends its commands back through the server.
        var fileManager = new FileManager();
        var server = new LoopbackServer(new CommonCommandAnswerHandler(fileManager, new CadOperation(null)));
        fileManager.CommandManager = server;
        // 1,000,100 bytes, split below into a 1,000,000-byte block and a 100-byte block.
        byte[] content = Enumerable.Range(0, 1000100).Select(i => (byte)(i * 7)).ToArray();
        var blocks = new Queue<byte[]>(new[] { content.Take(1000000).ToArray(), content.Skip(1000000).ToArray() });
        string path = Path.Combine(dir, "model.bin");
        byte[] atDone = null;   // the file as the server finds it when the client reports Done
        // Each SAVE_FILE command receives the next block as its attachment until none are left;
        // after that it gets an empty answer.
        server.Answer = c =>
        {
            if (LoopbackServer.Param(c, "Done") == "true")
                atDone = File.ReadAllBytes(path);
            return LoopbackServer.Param(c, "Operation") == "SAVE_FILE" && blocks.Count > 0
                ? Tuple.Create("<CommandAnswer " + LoopbackServer.NS + "><CommandAnswer.FileTransfer><NFileDataBlock BinaryID=\"1\"/></CommandAnswer.FileTransfer></CommandAnswer>", blocks.Dequeue())
                : Tuple.Create("<CommandAnswer " + LoopbackServer.NS + "/>", (byte[])null);
        };

        server.SendServerCommand(1001, "<CommandAnswer " + LoopbackServer.NS + "><CommandAnswer.FileTransfer><NSaveFile ClientPath=\"" + path + "\" ServerPath=\"srv/model.bin\"/></CommandAnswer.FileTransfer></CommandAnswer>");
        XElement done = server.WaitFor(c => LoopbackServer.Param(c, "Operation") == "SAVE_FILE" && LoopbackServer.Param(c, "Done") == "true");
        Assert.Null(LoopbackServer.Param(done, "Error"));
        Assert.Equal(content, atDone);

        server.SendServerCommand(1002, "<CommandAnswer " + LoopbackServer.NS + "><CommandAnswer.FileTransfer><NGetExistingFile ClientPath=\"" + path + "\" ServerPath=\"srv/copy.bin\"/></CommandAnswer.FileTransfer></CommandAnswer>");
        server.WaitFor(c => LoopbackServer.Param(c, "Operation") == "GET_EXISTING_FILE" && LoopbackServer.Param(c, "Done") == "true");
        var sent = server.Received.Where(c => LoopbackServer.Param(c, "Operation") == "GET_EXISTING_FILE").ToList();
        // Upload goes in three GET_EXISTING_FILE commands, whose attachments joined in order must
        // rebuild the whole file.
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

        // The two tab-separated lines are written starting at B2 and read back from the same cell,
        // so the text must match line for line.
        ExcelUtil.WriteExcelSheet(data, book, "Results", "B2", true);
        ExcelUtil.ReadExcelSheet(read, book, "Results", "B2");

        Assert.Equal(new[] { "x\t1.5", "y\t2" }, File.ReadAllLines(read));
        Assert.True(ExcelUtil.HasExcel());
        // Writing again at C3 with the flag false fails, and the exception's first parameter pair
        // names the workbook.
        var e = Assert.Throws<CsException>(() => ExcelUtil.WriteExcelSheet(data, book, "Results", "C3", false));
        Assert.Equal(Tuple.Create("Filename", book), e.ParameterPairs[0][0]);
    }

    [Fact]
    public void CadQueryReachesTheInterfaceLibrary()
    {
        // The interface library is found relative to the test's output folder.
        string lib = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../033_BidirectionalServiceReference/bin/Debug/BidirectionalServiceReference.dll"));
        string testRoot = Path.Combine(SystemUtil.GetCsRoot(), "test");
        // The test root must not exist beforehand, because finally deletes the whole tree.
        Assert.False(Directory.Exists(testRoot));
        string plugins = Path.Combine(testRoot, "ext", "plug-ins");
        // Binding to port 0 yields a free port. The listener is stopped before the service host
        // opens an endpoint on it.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        var service = new AddInService();
        var addIn = new ServiceHost(service, new Uri("http://localhost:" + ((IPEndPoint)port.LocalEndpoint).Port + "/llrev"));
        port.Stop();
        addIn.AddServiceEndpoint(typeof(AddInService), new BasicHttpBinding(), "");
        addIn.Open();
        try
        {
            // The same library installed twice, each copy with its own .config naming the CAD program
            foreach (var program in new[] { Tuple.Create("revit", "Revit"), Tuple.Create("solidedge", "Solid Edge") })
            {
                string arch = Path.Combine(plugins, program.Item1, SystemUtil.GetArch());
                Directory.CreateDirectory(arch);
                File.Copy(lib, Path.Combine(arch, "ll" + program.Item1 + ".dll"));
                File.WriteAllText(Path.Combine(arch, "ll" + program.Item1 + ".dll.config"), File.ReadAllText(lib + ".config").Replace("\"Revit\"", "\"" + program.Item2 + "\""));
            }
            var cadOperation = new CadOperation(null);
            var server = new LoopbackServer(new CommonCommandAnswerHandler(new FileManager(), cadOperation));
            cadOperation.CommandManager = server;
            // Counts the commands received so far, sends the operation under an id not used
            // before, and waits for the first CADOPERATIONREPLY that arrives after that count, so
            // an older reply is never taken.
            Func<string, XElement> cad = op =>
            {
                int n = server.Received.Count;
                server.SendServerCommand(1003 + n, "<CommandAnswer " + LoopbackServer.NS + "><CommandAnswer.CadOperation>" + op + "</CommandAnswer.CadOperation></CommandAnswer>");
                return server.WaitFor(c => server.Received.IndexOf(c) >= n && (string)c.Attribute("type") == "CADOPERATIONREPLY");
            };

            XElement reply = cad("<NCadGetDynamicOps/>");
            // Each installed copy yields a link name followed by the program name from its config.
            Assert.Equal(new[] { "LiveLinkRevit", "Revit", "LiveLinkSolidEdge", "Solid Edge" }, reply.Element("Result").Elements("string").Select(e => (string)e));

            // Revit's copy reaches the add-in's service over HTTP (Mono's named-pipe client can't connect)
            Type bridge = AppDomain.CurrentDomain.GetAssemblies().Single(a => a.Location.EndsWith("llrevit.dll")).GetType("Llbridge");
            // Sets the bridge's static client field by reflection to an HTTP client for the
            // self-hosted service.
            bridge.GetField("client", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(bridge.Assembly.GetType("CsTestClient.BidirectionalServiceReference.BidirectionalServiceClient"), new BasicHttpBinding(), new EndpointAddress(addIn.BaseAddresses[0])));
            // Asked for no parameter names, the add-in is asked for all parameters
            reply = cad("<NGetCadParamInfo LinkName=\"LiveLinkRevit\"/>");
            Assert.Null(LoopbackServer.Param(reply, "Error"));
            // After the leading counts, the result holds the names, then the units, then the
            // values, in the order the add-in returned them.
            Assert.Equal(new[] { "4", "2", "2", "2", "0", "width", "height", "m", "m", "0.5", "2.5" }, reply.Element("Result").Elements("string").Select(e => (string)e));
            reply = cad("<NGetCadParamInfo LinkName=\"LiveLinkRevit\"><NGetCadParamInfo.InNames><x:Array Type=\"x:String\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"><x:String>height</x:String><x:String>width</x:String></x:Array></NGetCadParamInfo.InNames></NGetCadParamInfo>");
            Assert.Equal(new[] { "height", "width" }, service.Asked);
            // With names given, the result follows the requested order: height before width.
            Assert.Equal(new[] { "4", "2", "2", "2", "0", "height", "width", "m", "m", "2.5", "0.5" }, reply.Element("Result").Elements("string").Select(e => (string)e));

            reply = cad("<NQueryCadFeatureVersion LinkName=\"LiveLinkRevit\" CadFeature=\"getGeomUnit\"/>");
            Assert.Equal("QUERY_CAD_FEATURE_VERSION", LoopbackServer.Param(reply, "Operation"));
            Assert.Null(LoopbackServer.Param(reply, "Error"));
            Assert.Equal("true", LoopbackServer.Param(reply, "HasResult"));
            Assert.Equal("2", LoopbackServer.Param(reply, "Result"));

            // No add-in serves the pipe: the call fails, and terminating the link afterwards does not
            Assert.NotNull(LoopbackServer.Param(cad("<NQueryCadFeatureType LinkName=\"LiveLinkSolidEdge\" CadFeature=\"Extrude\"/>"), "Error"));
            reply = cad("<NCadTerminate LinkName=\"LiveLinkSolidEdge\"/>");
            Assert.Equal("CAD_TERMINATE", LoopbackServer.Param(reply, "Operation"));
            Assert.Null(LoopbackServer.Param(reply, "Error"));
        }
        finally
        {
            addIn.Close();
            Directory.Delete(testRoot, true);
        }
    }
}

// The service of a CAD program's add-in with two parameters, as 033 calls it: no names ask for all of them.
[ServiceContract(Name = "IBidirectionalService", Namespace = "http://com.rennetor.bidirectional")]
[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
class AddInService
{
    /// <summary>
    /// Holds the names of the last call, read by the test. This works only because
    /// InstanceContextMode.Single makes the instance passed to ServiceHost serve every call.
    /// </summary>
    public string[] Asked;

    [OperationContract]
    public string[] getParameterInfo(string[] inNames, ref string warning)
    {
        Asked = inNames;
        var values = new Dictionary<string, string> { { "width", "0.5" }, { "height", "2.5" } };
        // No names means all known parameters. The result is a flat run of name, unit and value
        // for each one, for example width, m, 0.5.
        return (inNames ?? values.Keys.ToArray()).SelectMany(n => new[] { n, "m", values[n] }).ToArray();
    }
}

/// <summary>
/// Created is static and set only by the constructor, so it shows whether answer parsing ever built
/// this type.
/// </summary>
public class OtherType
{
    public static bool Created;
    public OtherType() { Created = true; }
}
