/*
 * Describes one installed LiveLink add-in, built either from an add-in manifest or from a saved
 * selection file, and writes itself back in that selection format. The manifest constructor reads
 * the AddIn element's Name and Assembly path, and reads the assembly's file version only when that
 * file exists, so Version can stay null. WriteToXml and ReadFromXmlFile round-trip Name, Version,
 * ManifestFileName and InstallPath through a SelectedVersion root element. Equality looks only at
 * Name and ManifestFileName.
 */
using RENNETOR.LiveLink.Revit.Interfaces.VersionHandling;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace RENNETOR.LiveLink.Revit.VersionHandling
{

    public class LiveLinkVersion : ILiveLinkVersion, IEquatable<ILiveLinkVersion>
    {
        #region Public Properties

        public string InstallPath { get; set; }

        public string Name { get; set; }

        public Version Version { get; set; }

        public bool LiveLinkAssemblyExists { get; private set; }

        public string ManifestFileName { get; private set; }

        #endregion Public Properties

        public LiveLinkVersion(FileInfo manifestFile)
        {
            ManifestFileName = manifestFile.Name;
            XDocument doc = XDocument.Load(manifestFile.FullName);

            // With no AddIn element this is null, and with no Name child the next line fails, so
            // such a manifest makes the constructor throw.
            XElement addInElement = doc.Descendants("AddIn").FirstOrDefault();
            this.Name = addInElement.Element("Name").Value;

            // go Ahead and asume that it will not exist
            this.InstallPath = string.Empty;
            this.LiveLinkAssemblyExists = false;
            if (addInElement.Element("Assembly") != null)
            {
                this.InstallPath = addInElement.Element("Assembly").Value;
                FileInfo versionAssemblyFile = new FileInfo(this.InstallPath);

                this.LiveLinkAssemblyExists = versionAssemblyFile.Exists;
                if(LiveLinkAssemblyExists)
                {
                    // Set the LiveLinkVersionNr
                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(versionAssemblyFile.FullName);

                    Version = new Version(myFileVersionInfo.FileMajorPart, myFileVersionInfo.FileMinorPart, myFileVersionInfo.FileBuildPart, myFileVersionInfo.FilePrivatePart);
                }
            }

        }

        public void WriteToXml(FileInfo fileToWriteIn)
        {
            XDocument doc = new XDocument();
            XName xmlRootKeyName = "SelectedVersion";
            // A null Version is written as new Version().ToString(), which is "0.0", so reading it
            // back yields 0.0 with Build and Revision of -1.
            XElement versionsElemenet =
                    new XElement(xmlRootKeyName,
                            new XElement("Name", this.Name),
                            new XElement("Version", (this.Version ?? new Version()).ToString()),
                            new XElement("ManifestFileName", this.ManifestFileName),
                            new XElement("InstallPath", this.InstallPath)
                        );
            doc.Add(versionsElemenet);
            File.WriteAllText(fileToWriteIn.FullName, doc.ToString());
        }

        /// <summary>
        /// Expects all four child elements and a parseable Version string; a missing element or a
        /// bad version throws. LiveLinkAssemblyExists is not stored in the file but checked again
        /// on disk when the file is read.
        /// </summary>
        private LiveLinkVersion(XDocument xDocument)
        {
            XElement selecetedVersionElement = xDocument.Element("SelectedVersion");
            this.Name = selecetedVersionElement.Element("Name").Value;
            this.ManifestFileName = selecetedVersionElement.Element("ManifestFileName").Value;
            this.InstallPath = selecetedVersionElement.Element("InstallPath").Value;
            this.Version = new Version(selecetedVersionElement.Element("Version").Value);
            this.LiveLinkAssemblyExists = File.Exists(this.InstallPath);
        }

        public static LiveLinkVersion ReadFromXmlFile(FileInfo xmlFile)
        {
            return new LiveLinkVersion(XDocument.Load(xmlFile.FullName));
        }

        /// <summary>
        /// Version and InstallPath are ignored, so two entries that differ only in version or path
        /// count as equal.
        /// </summary>
        public bool Equals(ILiveLinkVersion other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.Name == this.Name && other.ManifestFileName == this.ManifestFileName )
            {
                return true;
            }

            return false;
        }
    }
}
