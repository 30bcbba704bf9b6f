/*
 * Tests for the utility and start-up code: localization read from resource jars built on the fly,
 * zip entry extraction, numbered temp file names, add-in version selection from manifest files,
 * preferences and their listeners, launcher environment variables, and the parsing of property
 * files and arguments. Each test builds its inputs in its own new temp directory from NewDir, so
 * tests do not see one another's files. Process-wide state is set directly: system properties,
 * environment variables, the Preferences singleton and the selected LiveLink version. The static
 * constructor points the settings folder at a temp directory before any test can read it, and two
 * tests undo their changes in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using LLutil;
using Rennetor;
using Rennetor.Bidirectional.Base;
using Rennetor.Util;
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.VersionHandling;
using Xunit;

public class StartAndUtilTests
{
    /// <summary>
    /// Returns a new, empty directory under the temp path. The "N" format gives 32 hex digits
    /// without hyphens, so each name is unique. The directory is not deleted afterwards.
    /// </summary>
    static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "utiltests_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Util keeps the first settings folder it is asked for: give it a fresh one before any test runs.
    static readonly string SettingsDir = NewDir();
    /// <summary>
    /// C# runs this before the first instance is created, and xUnit creates an instance for every
    /// test, so the folder is set before any test. The SettingsDir initializer runs before this
    /// body, so the field already holds the directory here.
    /// </summary>
    static StartAndUtilTests()
    {
        SystemUtil.SetProperty("cs.prefsdir", SettingsDir);
    }

    [Fact]
    public void LocalizationReadsTextsOutOfThePluginJar()
    {
        string plugins = NewDir();
        // The jar is a plain zip whose entries sit under the package path. The first text uses
        // CRLF endings, a comment line, spaces around '=' and a $TRANSLATE$ prefix, and the
        // asserts show that all of these are dropped from the values. The error texts use LF only.
        using (ZipArchive jar = new ZipArchive(File.Create(Path.Combine(plugins, "com.rennetor.resources_1.0.0.jar")), ZipArchiveMode.Create))
        {
            using (StreamWriter w = new StreamWriter(jar.CreateEntry("com/rennetor/resources/RennetorResource_de_DE.properties").Open()))
                w.Write("# comment\r\nSave_model = Modell speichern\r\nOpen=$TRANSLATE$ Oeffnen\r\n");
            using (StreamWriter w = new StreamWriter(jar.CreateEntry("com/rennetor/resources/RennetorError_de_DE.properties").Open()))
                w.Write("No_file=Keine Datei\nNo_model=Kein Modell\n");
        }

        LocalizationHelper.Initialize(new CultureInfo("de-DE"), plugins);

        // The de-DE culture is passed on in underscore form, de_DE.
        Assert.Equal("-Dcs.locale=de_DE", LocalizationHelper.GetRennetorLanguageArgument());
        Assert.Equal("Modell speichern", LocalizationHelper.Localize("Save_model"));
        Assert.Equal("Oeffnen", LocalizationHelper.Localize("Open"));
        Assert.Equal("Keine Datei", LocalizationHelper.LocalizeError("No_file"));
        // A key with no text comes back as the key behind "# ", so a missing text stays visible.
        Assert.Equal("# Missing", LocalizationHelper.Localize("Missing"));
    }

    [Fact]
    public void LocalizedTextsKeepTheirPlusSigns()
    {
        string plugins = NewDir();
        // The stacked usings dispose the writer before the archive, so the entry is flushed before
        // the archive writes its directory.
        using (ZipArchive jar = new ZipArchive(File.Create(Path.Combine(plugins, "com.rennetor.resources_1.0.0.jar")), ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(jar.CreateEntry("com/rennetor/resources/RennetorResource_en_US.properties").Open()))
            w.Write("Zoom_in=Zoom +\r\nShift_click=Shift+Click\r\n");

        LocalizationHelper.Initialize(new CultureInfo("en-US"), plugins);

        // The '+' must survive both after a space and between words.
        Assert.Equal("Zoom +", LocalizationHelper.Localize("Zoom_in"));
        Assert.Equal("Shift+Click", LocalizationHelper.Localize("Shift_click"));
    }

    [Fact]
    public void LocalizationLoadsTheTextsAJarHasWhenItLacksTheOthers()
    {
        string plugins = NewDir();
        // One jar holds only resource texts and the other, under a different package path, holds
        // only error texts. Each must still be loaded even though the jar lacks the other kind.
        using (ZipArchive jar = new ZipArchive(File.Create(Path.Combine(plugins, "com.rennetor.resources_1.0.0.jar")), ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(jar.CreateEntry("com/rennetor/resources/RennetorResource_fr_FR.properties").Open()))
            w.Write("Open=Ouvrir\n");
        using (ZipArchive jar = new ZipArchive(File.Create(Path.Combine(plugins, "com.rennetor.externalresources_1.0.0.jar")), ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(jar.CreateEntry("com/rennetor/externalresources/resources/ExternalError_fr_FR.properties").Open()))
            w.Write("No_file=Aucun fichier\n");

        LocalizationHelper.Initialize(new CultureInfo("fr-FR"), plugins);

        Assert.Equal("Ouvrir", LocalizationHelper.Localize("Open"));
        Assert.Equal("Aucun fichier", LocalizationHelper.LocalizeError("No_file"));
        // Open exists only as a resource text, so looking it up as an error text misses, and that
        // miss is marked with "¤ " instead of the "# " that Localize uses.
        Assert.Equal("¤ Open", LocalizationHelper.LocalizeError("Open"));
    }

    [Fact]
    public void ZipEntryIsExtractedIntoTheExtractionFolder()
    {
        string dir = NewDir();
        // The entry name carries a backslash folder part, and the assert below expects the file
        // directly in the extract folder without that part.
        string jar = Path.Combine(dir, "util.jar");
        using (ZipArchive zip = new ZipArchive(File.Create(jar), ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(zip.CreateEntry(@"images\splash.bmp").Open()))
            w.Write("bmp");

        string extract = Path.Combine(dir, "extract");
        // Single requires exactly one entry. The extract folder does not exist beforehand, so the
        // call has to create it.
        Assert.True(LLutil.ZipFile.ExtractZipFileEntry(LLutil.ZipFile.ReadZipCompressedFile(new FileInfo(jar)).Single(), extract));
        Assert.Equal("bmp", File.ReadAllText(Path.Combine(extract, "splash.bmp")));
    }

    [Fact]
    public void ZipEntryThatCannotBeReadIsNotExtracted()
    {
        string dir = NewDir();
        string jar = Path.Combine(dir, "util.jar");
        // readme.txt holding "plain text", deflated, whose directory entry promises 11 bytes
        File.WriteAllBytes(jar, Convert.FromBase64String("UEsDBBQAAAAIAAAAIVC4DwtEDAAAAAoAAAAKAAAAcmVhZG1lLnR4dCvISczMUyhJrSgBAFBLAQIUAxQAAAAIAAAAIVC4DwtEDAAAAAsAAAAKAAAAAAAAAAAAAACAAQAAAAByZWFkbWUudHh0UEsFBgAAAAABAAEAOAAAADQAAAAAAA=="));

        string extract = Path.Combine(dir, "extract");
        // The entry's sizes do not agree, so reading it fails. The method reports this as false
        // instead of throwing.
        Assert.False(LLutil.ZipFile.ExtractZipFileEntry(LLutil.ZipFile.ReadZipCompressedFile(new FileInfo(jar)).Single(), extract));
        // No partial file may be left behind after the failed read.
        Assert.False(File.Exists(Path.Combine(extract, "readme.txt")));
    }

    [Fact]
    public void StoredZipEntryIsExtractedAsItIs()
    {
        string dir = NewDir();
        string jar = Path.Combine(dir, "util.jar");
        // readme.txt holding "plain text", stored without compression
        File.WriteAllBytes(jar, Convert.FromBase64String("UEsDBBQAAAAAAAAAIVC4DwtECgAAAAoAAAAKAAAAcmVhZG1lLnR4dHBsYWluIHRleHRQSwECFAMUAAAAAAAAACFQuA8LRAoAAAAKAAAACgAAAAAAAAAAAAAAgAEAAAAAcmVhZG1lLnR4dFBLBQYAAAAAAQABADgAAAAyAAAAAAA="));

        string extract = Path.Combine(dir, "extract");
        // Entries stored without compression must be read as well as deflated ones.
        Assert.True(LLutil.ZipFile.ExtractZipFileEntry(LLutil.ZipFile.ReadZipCompressedFile(new FileInfo(jar)).Single(), extract));
        Assert.Equal("plain text", File.ReadAllText(Path.Combine(extract, "readme.txt")));
    }

    /// <summary>
    /// A minimal concrete BidirectionalBase. Every override returns 0, null or nothing, so only the
    /// inherited GetTempFileName is exercised.
    /// </summary>
    class TempFiles : BidirectionalBase
    {
        public override int setEquations(int nEquations, string[] names, string[] values) { return 0; }
        public override List<string> exportModel2(string assocFileName) { return null; }
        public override List<string> exportModel3(string cadIdsFile, int needAllBodies) { return null; }
        public override List<string> getParameterInfo(string[] inNames, ref string warning) { return null; }
        public override void setAssocFlags(int assocFlags) { }
        public override string getGeomUnit(int type) { return null; }
        public override string queryFeatureType(string featStr) { return null; }
        public override int openModel(string model) { return 0; }
        public override int saveModel(string filename) { return 0; }
        public override int close() { return 0; }
        public override void quit() { }
    }

    [Fact]
    public void BidirectionalTempFilesGetTheNextFreeNumber()
    {
        // A random extension means no earlier files with it exist in the temp folder, so numbering
        // starts at 0.
        string ext = ".t" + Guid.NewGuid().ToString("N").Substring(0, 6);
        TempFiles service = new TempFiles();
        string geom, txt;
        service.GetTempFileName(ext, out geom, ".txt", out txt);
        // Both names share the same number, and only the extension differs.
        Assert.EndsWith("rennetor_cad_livelink_0" + ext, geom);
        Assert.EndsWith("rennetor_cad_livelink_0.txt", txt);

        // With 7 and 12 taken, the next number is 13, one past the highest. A gap such as 8 is not
        // reused.
        File.WriteAllText(Path.Combine(Path.GetTempPath(), "rennetor_cad_livelink_7" + ext), "");
        File.WriteAllText(Path.Combine(Path.GetTempPath(), "rennetor_cad_livelink_12" + ext), "");
        try
        {
            service.GetTempFileName(ext, out geom, ".txt", out txt);
            Assert.EndsWith("rennetor_cad_livelink_13" + ext, geom);
            Assert.EndsWith("rennetor_cad_livelink_13.txt", txt);
        }
        finally
        {
            // Only the two files this test wrote are removed.
            File.Delete(Path.Combine(Path.GetTempPath(), "rennetor_cad_livelink_7" + ext));
            File.Delete(Path.Combine(Path.GetTempPath(), "rennetor_cad_livelink_12" + ext));
        }
    }

    /// <summary>
    /// A fake Revit that answers with fixed values and serves as both provider and logger.
    /// AddInName decides which installed add-in counts as the current one.
    /// </summary>
    class Revit : IRevitApiProvider, ILogger
    {
        public string AddInName;
        public string GetRevitProduct() { return "Architecture"; }
        public string GetCurrentRevitLanguage() { return "ENU"; }
        public IEnumerable<string> GetAvailableRevitLanguages() { return new[] { "ENU" }; }
        public string GetMatchingRennetorLanguage(string currentRevitLanguage) { return "en-US"; }
        public string GetAddInName() { return AddInName; }
        public string GetRevitVersion() { return "2017"; }
        public string GetRevitProductVersionName() { return "Autodesk Revit 2017"; }
        public void Log(string message) { }
        public void LogException(Exception ex) { }
    }

    /// <summary>
    /// Writes a minimal .addin manifest with one application add-in. Name and assembly are inserted
    /// as they are, so they must not hold characters that XML needs escaped.
    /// </summary>
    static void WriteManifest(string dir, string file, string name, string assembly)
    {
        File.WriteAllText(Path.Combine(dir, file),
            "<RevitAddIns><AddIn Type=\"Application\"><Name>" + name + "</Name><Assembly>" + assembly + "</Assembly></AddIn></RevitAddIns>");
    }

    [Fact]
    public void VersionHandlerLetsOnlyTheChosenInstalledVersionLoad()
    {
        string manifests = NewDir();
        string older = typeof(Preferences).Assembly.Location;      // file version 1.0.0.0
        string newer = typeof(Assert).Assembly.Location;           // file version 2.9.x
        WriteManifest(manifests, "RENNETOR.LiveLink.Revit.Old.addin", "LiveLink Old", older);
        WriteManifest(manifests, "RENNETOR.LiveLink.Revit.New.addin", "LiveLink New", newer);
        // This manifest points at an assembly that does not exist. The asserts show it is left out
        // of the installed versions.
        WriteManifest(manifests, "RENNETOR.LiveLink.Revit.Gone.addin", "LiveLink Gone", Path.Combine(manifests, "missing.dll"));

        Revit revit = new Revit { AddInName = "LiveLink Old" };
        // Clearing first keeps a selection left from an earlier run from deciding IsActiveVersion.
        VersionHandler handler = new VersionHandler("1.0.0", manifests, revit, revit);
        handler.ClearSelectedLiveLinkVersion();
        try
        {
            // Sorted before comparing, so the order of the listing does not matter.
            Assert.Equal(new[] { "LiveLink New", "LiveLink Old" }, handler.GetInstalledVersions().Select(v => v.Name).OrderBy(n => n));
            // With nothing selected, the 1.0.0 handler is not active.
            Assert.False(handler.IsActiveVersion());

            // Once the current version is selected, this handler is active, while a handler for
            // the New add-in is not.
            handler.SetSelectedVersion(handler.GetCurrentVersion());
            Assert.True(handler.IsActiveVersion());
            Assert.False(new VersionHandler("2.9.0", manifests, new Revit { AddInName = "LiveLink New" }, revit).IsActiveVersion());
        }
        finally
        {
            // Clears the selection so it does not persist past the test.
            handler.ClearSelectedLiveLinkVersion();
        }
    }

    [Fact]
    public void SelectedVersionOfAManifestWithoutItsAssemblyIsWrittenAndReadBack()
    {
        string dir = NewDir();
        WriteManifest(dir, "RENNETOR.LiveLink.Revit.Gone.addin", "LiveLink Gone", Path.Combine(dir, "missing.dll"));
        FileInfo selected = new FileInfo(Path.Combine(dir, "SelectedVersion.xml"));

        // The missing assembly does not stop a version from being built from the manifest and
        // written. Reading it back keeps the name.
        new LiveLinkVersion(new FileInfo(Path.Combine(dir, "RENNETOR.LiveLink.Revit.Gone.addin"))).WriteToXml(selected);

        Assert.Equal("LiveLink Gone", LiveLinkVersion.ReadFromXmlFile(selected).Name);
    }

    /// <summary>
    /// Records each notification as "pref=value", in the order it arrives.
    /// </summary>
    class Listener : IPreferenceListener
    {
        public List<string> Changes = new List<string>();
        public void PreferenceChange(string pref, string newValue) { Changes.Add(pref + "=" + newValue); }
    }

    [Fact]
    public void PreferencesTakeServerChangesAndTellTheirListeners()
    {
        // The singleton is shared by the whole process, so keys start with "test." to stay apart
        // from real ones.
        Preferences prefs = Preferences.GetInstance();
        Listener listener = new Listener();
        prefs.AddPreferenceListener("test.flag", listener);

        // Names and values are parallel arrays. The encoded array holds an element with a comma,
        // so it must come back as two elements, not three.
        prefs.HandleChange(new[] { "test.flag", "test.list" }, new[] { "on", Preferences.EncodeStringArray(new[] { "a,b", "c" }) });

        // Only test.flag has a listener, so exactly one notification is expected.
        Assert.Equal(new[] { "test.flag=on" }, listener.Changes);
        Assert.True(prefs.GetBoolean("test.flag"));
        Assert.Equal(new[] { "a,b", "c" }, prefs.GetStringArray("test.list"));
        // An array value cannot be read as a boolean, and an unknown key throws instead of
        // returning a value.
        Assert.Throws<CsException>(() => prefs.GetBoolean("test.list"));
        Assert.Throws<CsException>(() => prefs.Get("test.unknown"));
    }

    [Fact]
    public void LauncherSetsTheSolverThreadsFromArgumentsOrPreferences()
    {
        // These variables are cleared so values from the machine or an earlier test cannot feed
        // in.
        Environment.SetEnvironmentVariable("RENNETOR_NUM_THREADS", null);
        Environment.SetEnvironmentVariable("OMP_NUM_THREADS", null);
        Environment.SetEnvironmentVariable("KMP_LIBRARY", null);
        RennetorMain.SetEnvironment(new[] { "-np", "3", "-mkldynamic", "false" });
        Assert.Equal("3", Environment.GetEnvironmentVariable("OMP_NUM_THREADS"));
        // "-mkldynamic false" yields FALSE in upper case together with this KMP_LIBRARY value.
        Assert.Equal("turnaround", Environment.GetEnvironmentVariable("KMP_LIBRARY"));
        Assert.Equal("FALSE", Environment.GetEnvironmentVariable("MKL_DYNAMIC"));

        // Second case: no -np argument, so the count comes from rennetor.prefs in the folder given
        // by -Dcs.prefsdir, where the active flag is on and the count is 5.
        string prefsDir = NewDir();
        File.WriteAllLines(Path.Combine(prefsDir, "rennetor.prefs"), new[] {
            "cluster.processor.numberofprocessorsactive=on", "cluster.processor.numberofprocessors=5" });
        // Cleared so the 3 from the first case cannot satisfy the assert.
        Environment.SetEnvironmentVariable("OMP_NUM_THREADS", null);
        RennetorMain.SetEnvironment(new[] { "-Dcs.prefsdir=" + prefsDir });
        Assert.Equal("5", Environment.GetEnvironmentVariable("OMP_NUM_THREADS"));
    }

    [Fact]
    public void ComplexNumbersPrintANegativeImaginaryPartWithMinusOnly()
    {
        // The sign is printed once, as "1-2i", not "1+-2i".
        Assert.Equal("1-2i", new Complex(1, -2).ToString());
        Assert.Equal("1+2i", new Complex(1, 2).ToString());
    }

    [Fact]
    public void ServerErrorsWithoutMessagesTakeParameters()
    {
        // The message is empty, yet the detail message must still carry the added parameter value.
        CsException busy = new CsServerException("Busy", "FlException", "Busy", "");
        busy.AddParameterPair("Host_name", "host1");
        Assert.Contains("host1", busy.GetDetailMessage());
    }

    [Fact]
    public void LoginAndPreferencesFilesKeepTheLastValueOfARepeatedKey()
    {
        // SettingsDir is the folder set in the static constructor, so both readers load from
        // there. A repeated key keeps its last value.
        File.WriteAllLines(Path.Combine(SettingsDir, "login.properties"), new[] { "user=old", "user=new" });
        Assert.Equal("new", new FileUserManager().UserToPassword["user"]);
        File.WriteAllLines(Path.Combine(SettingsDir, "rennetor.prefs"), new[] { "test.pref=one", "test.pref=two" });
        Assert.Equal("two", new LightweightPreferences().NameToValue["test.pref"]);
    }

    [Fact]
    public void ArgumentsAndPropertyFilesKeepValuesThatHoldEqualSigns()
    {
        // Only the first '=' splits a -D argument into name and value. Values loaded from the file
        // given by cs.syspropfile follow the same rule.
        string sysProps = Path.Combine(NewDir(), "sys.properties");
        File.WriteAllText(sysProps, "cs.test.fromfile=x=y\n");
        SystemUtil.ParseCommandLineArguments(new[] { "-Dcs.test.query=a=b", "-Dcs.syspropfile=" + sysProps });
        Assert.Equal("a=b", SystemUtil.GetProperty("cs.test.query"));
        Assert.Equal("x=y", SystemUtil.GetProperty("cs.test.fromfile"));
    }

    [Fact]
    public void DeletedDirectoriesAreGoneWithTheirSubdirectories()
    {
        // A non-empty subdirectory holding a file. The call must remove it, its contents and the
        // directory itself.
        string dir = NewDir();
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        File.WriteAllText(Path.Combine(dir, "sub", "f.txt"), "");
        SystemUtil.DeleteDirectoryRecursively(dir);
        Assert.False(Directory.Exists(dir));
    }

    [Fact]
    public void HelpServerStartGivesTheSameErrorWhenRetried()
    {
        // The documentation root does not exist, so starting the server fails with a returned
        // message instead of an exception. A second call must return exactly the same text.
        SystemUtil.SetProperty("cs.client.docroot", Path.Combine(NewDir(), "missing"));
        string first = TomcatLaunchUtil.StartDocumentationServer();
        Assert.StartsWith("Documentation root directory", first);
        Assert.Equal(first, TomcatLaunchUtil.StartDocumentationServer());
    }
}
