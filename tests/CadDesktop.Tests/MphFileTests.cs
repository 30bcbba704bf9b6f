/*
 * Builds a temporary folder that already holds a file, plus a zip model whose only entry lies
 * under "save/sub". It then checks three things: the reader lists that entry, extracting it into a
 * folder that has no "sub" subfolder throws an IOException, and the file already in the folder is
 * left as it was. The folder is deleted in finally, whether or not the test passes.
 */
using System;
using System.IO;
using System.IO.Compression;
using Rennetor.FendaTix.AddIn;
using Xunit;

namespace CadDesktop.Tests
{
    public class MphFileTests
    {
        [Fact]
        public void AFailedExtractionReportsTheErrorAndKeepsTheFoldersOtherFiles()
        {
            // A GUID in the folder name keeps this run's files apart from any other run in the
            // shared temp folder.
            string dir = Path.Combine(Path.GetTempPath(), "MphFileTests-" + Guid.NewGuid().ToString("N"));
            string target = Path.Combine(dir, "stored");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "mine.txt"), "kept");
            // A model whose stored file sits in a subfolder, which the target folder lacks.
            string mph = Path.Combine(dir, "a.mph");
            using (FileStream fs = File.Create(mph))
            using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("save/sub/a.ow").Open()))
            {
                writer.Write("data");
            }
            try
            {
                IMphFile file = CsMphModels.CreateMphFileReader(mph, "save");
                Assert.Contains("save/sub/a.ow", file.GetStoredFileNames());
                // The name is given without the "save" prefix that was passed to the reader, while
                // the listing at the line above shows the full stored name.
                Assert.ThrowsAny<IOException>(() => file.ExtractFile("sub/a.ow", target));
                Assert.Equal("kept", File.ReadAllText(Path.Combine(target, "mine.txt")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
