/*
 * Handles add-in versions. It reports whether the Revit version and product family are supported
 * and lists the installed versions. It also keeps a selected version that can be checked, read,
 * set and cleared. The current version is exposed both as a string and as an object, along with
 * whether it is the highest installed and an integer comparison of a given Version against it.
 */
using System.Collections.Generic;
using System.IO;

namespace RENNETOR.LiveLink.Revit.Interfaces.VersionHandling
{
    public interface IVersionHandler
    {
        ILogger Logger { get; }

        DirectoryInfo VersionSelectionFolder { get; }

        DirectoryInfo ManifestInstallDirectory { get; }

        string CurrentVersion { get; }

        bool IsRevitVersionSupported();

        bool IsRevitFamilyProductSupported();

        bool IsHighestInstalledVersion();

        IEnumerable<ILiveLinkVersion> GetInstalledVersions();

        bool HasSelectedVersion();

        ILiveLinkVersion GetSelectedVersion();

        void SetSelectedVersion(ILiveLinkVersion livelinkVersion);

        void ClearSelectedLiveLinkVersion();

        ILiveLinkVersion GetCurrentVersion();

        int CompareRennetorReleaseVersionAgainstCurrentVersion(System.Version compareVersion);
    }
}
