/*
 * Points a resource unpacker at a package file that holds plain text instead of an archive. It
 * checks that the unpacker reports the icons as not all extracted, and that it records no
 * extraction date, so a later start tries again. The settings folder is unique per run and deleted
 * in finally.
 */
using System;
using System.IO;
using Rennetor.FendaTix.AddIn;
using Xunit;

namespace CadDesktop.Tests
{
    public class ResourceUnpackerTests
    {
        [Fact]
        public void IconsThatCouldNotBeExtractedAreTriedAgainNextTime()
        {
            string settings = Path.Combine(Path.GetTempPath(), "ResourceUnpackerTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(settings);
            // A resource package that is not (yet) a readable archive.
            string jar = Path.Combine(settings, "resources.jar");
            File.WriteAllText(jar, "not an archive");
            try
            {
                // The unpacker is disposed before the icons folder is inspected.
                using (var unpacker = new ResourceUnpacker("Product", settings, false, false, jar))
                {
                    // The unpack task is static. The test waits up to ten seconds for it to finish
                    // before reading the unpacker's flag.
                    ResourceUnpacker.UnpackTask.Wait(10000);
                    Assert.False(unpacker.AllIconsAreExtracted);
                }
                DirectoryInfo icons = new DirectoryInfo(Path.Combine(settings, "Product", "Icons"));
                // No extraction date is recorded, so the next start extracts again.
                Assert.Equal(new DateTime(0), ResourceUnpacker.GetAllIconsExtractDate(icons));
            }
            finally
            {
                Directory.Delete(settings, true);
            }
        }
    }
}
