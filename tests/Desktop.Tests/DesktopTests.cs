/*
 * Checks two parts of the desktop on their own. The first is how X-file statements are read: the
 * product and output folder an X-file path yields, element lookup by name, and what XMLPlayer.RunX
 * refuses. The second is the XML each command writes for the server. Each X-file case writes its
 * own temporary file through WriteXFile, and the test deletes those files after its asserts.
 */
using System;
using System.IO;
using System.Xml.Linq;
using IxteTia.Bridge;
using IxteTia.XFiles;
using IxteTia.XFiles.XML;
using Xunit;

public class DesktopTests
{
    /// <summary>
    /// Writes the markup to a temporary file because XMLPlayer takes a path. The GUID in the name
    /// keeps repeated or parallel runs from sharing a file, and the caller deletes it.
    /// </summary>
    private static string WriteXFile(string xml)
    {
        string path = Path.Combine(Path.GetTempPath(), "xfile_" + Guid.NewGuid().ToString("N") + ".xml");
        File.WriteAllText(path, xml);
        return path;
    }

    [Fact]
    public void XFileStatementsAreReadByTheirElementNamesAndAnUnknownOneIsRefused()
    {
        // An X-file in a product's coded models folder takes that product and the folder's name.
        Rennetor.Util.SystemUtil.SetProperty("cs.client.prodtagmodlibpairs", "acdc;acdc_module");
        // With the pair acdc;acdc_module set, a file under ACDCCoded.models yields product tag
        // acdc and output subdirectory models.acdccoded.
        XInfo info = new XInfo(Path.Combine("tests", "ACDCCoded.models", "busbar.xml"));
        Assert.Equal("acdc", info.ProductTag);
        Assert.Equal("models.acdccoded", info.OutputSubdirectory);

        // Lookup and naming go both ways: FormSectionExpand maps to FORMSECTIONEXPAND and back.
        Assert.Equal(XMLX.Element.FORMSECTIONEXPAND, XMLX.GetElement("FormSectionExpand"));
        Assert.Equal("FormSectionExpand", XMLX.Element.FORMSECTIONEXPAND.GetName());

        // A lone Stop statement runs without throwing; only that RunX returns is checked.
        string stop = WriteXFile("<Stop/>");
        new XMLPlayer(stop).RunX();

        string unknown = WriteXFile("<Nonsense tag=\"geom1\"/>");
        // The player is kept in a variable so its error message can be read after RunX throws;
        // that message quotes the refused statement exactly as written.
        XMLPlayer player = new XMLPlayer(unknown);
        ArgumentException refused = Assert.Throws<ArgumentException>(() => player.RunX());
        Assert.Contains("Nonsense", refused.Message);
        Assert.Contains("<Nonsense tag=\"geom1\"/>", player.GetErrorMessage());

        // Show is read by the selection statement, as Hide and Select are.
        string show = WriteXFile("<Show type=\"nonsense\"/>");
        Assert.Contains("Undefined selection type", Assert.Throws<ArgumentException>(() => new XMLPlayer(show).RunX()).Message);
        string hide = WriteXFile("<Hide type=\"object\"/>");
        // A valid type with no selection attribute fails on the missing attribute, a different
        // check of the same statement.
        Assert.Contains("No 'selection' attribute", Assert.Throws<ArgumentException>(() => new XMLPlayer(hide).RunX()).Message);
        // The files are removed only when every assert above passed; a failing run leaves them in
        // the temporary folder.
        File.Delete(stop);
        File.Delete(unknown);
        File.Delete(show);
        File.Delete(hide);
    }

    [Fact]
    public void DesktopCommandsGoOnTheWireUnderTheServersCommandNames()
    {
        // Parsing each command's ToCommandString checks the type attribute, which carries the
        // server's command name rather than the class name.
        Assert.Equal("DISCONNECTGRAPHICS", (string)XElement.Parse(new DisconnectGraphicsCommand().ToCommandString()).Attribute("type"));
        Assert.Equal("SETPREFERENCE", (string)XElement.Parse(new SetPreferenceCommand("graphics.font.usesystem", true).ToCommandString()).Attribute("type"));
        // ParseCommand also writes its return type and property as child elements; the expressions
        // 1 and 2[m] are not checked here.
        XElement parse = XElement.Parse(new ParseCommand(ParseCommand.ReturnType.DOUBLEMATRIX, new[] { "1", "2[m]" }, "unit").ToCommandString());
        Assert.Equal("PARSE", (string)parse.Attribute("type"));
        Assert.Equal("DOUBLEMATRIX", parse.Element("ReturnType").Value);
        Assert.Equal("unit", parse.Element("Property").Value);
    }
}
