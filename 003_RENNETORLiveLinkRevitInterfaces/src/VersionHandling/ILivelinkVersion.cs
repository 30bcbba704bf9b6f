/*
 * One add-in version: install path, name, System.Version, whether its assembly exists, and its
 * manifest file name. It can write itself to an XML file and offers two equality overloads.
 */
using System;
using System.IO;

namespace RENNETOR.LiveLink.Revit.Interfaces.VersionHandling
{
    public interface ILiveLinkVersion
    {
        string InstallPath { get; set; }

        string Name { get; set; }

        Version Version { get; set; }
        bool LiveLinkAssemblyExists { get; }
        string ManifestFileName { get; }
        void WriteToXml(FileInfo fileToWriteIn);

        bool Equals(object obj);

        bool Equals(ILiveLinkVersion other);
    }
}
