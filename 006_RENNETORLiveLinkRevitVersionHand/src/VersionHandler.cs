/*
 * Decides whether the running LiveLink build should be the one that loads in Revit when several
 * builds are installed. The constructor reads an embedded VersionSupport.xml listing supported
 * Revit versions and product names, and fixes a manifest directory and a folder under the temp
 * path. IsActiveVersion first rejects unsupported Revit versions or products. Then, if more than
 * one manifest with an existing assembly is installed and a selection file exists, the selected
 * entry must equal the one named by the provider's add-in name. Otherwise no installed build may
 * be newer than CurrentVersion. SetSelectedVersion writes SelectedVersion.xml into the temp
 * folder, and ClearSelectedLiveLinkVersion deletes that folder.
 */
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.Interfaces.VersionHandling;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace RENNETOR.LiveLink.Revit.VersionHandling
{
    public class VersionHandler: IVersionHandler
    {
        /// <summary>
        /// Combined with Path.GetTempPath, so every handler run by the same user shares one
        /// selection folder.
        /// </summary>
        public static readonly string VersionSelectionFolderName = "LiveLink For Revit";
        private const string manifestsSearchCriteria = "RENNETOR.LiveLink.Revit*.addin";
        private const string selectedVersionXmlFileName = "SelectedVersion.xml";

        private readonly IRevitApiProvider productApiHander;


        /// <summary>
        /// Both are deferred Select queries over versionSupportXml, so each Contains call walks the
        /// XML elements again.
        /// </summary>
        private IEnumerable<string> supportedVersionNames;
        private IEnumerable<string> supportedVersions;
        private XDocument versionSupportXml;

        #region Public Properties

        public ILogger Logger { get; private set; }

        public DirectoryInfo VersionSelectionFolder { get; private set; }

        public DirectoryInfo ManifestInstallDirectory { get; private set; }

        public string CurrentVersion { get; private set; }

        #endregion

        #region Public Methods

        public void ClearSelectedLiveLinkVersion()
        {
            // DirectoryInfo caches its Exists state; refreshing first makes a folder created or
            // removed since the last check be seen.
            VersionSelectionFolder.Refresh();
            if (VersionSelectionFolder.Exists)
            {
                VersionSelectionFolder.Delete(true);
            }
            VersionSelectionFolder.Refresh();
        }

        #endregion Public Methods

        #region Constructors

        /// <summary>
        /// Any failure here is only logged, so a missing or malformed resource leaves
        /// supportedVersions or supportedVersionNames null, and the later support checks then
        /// throw.
        /// </summary>
        public VersionHandler(string currentVersion,string manifestInstallDirectory, IRevitApiProvider productApiHander, ILogger logger)
        {
            try
            {
                this.productApiHander = productApiHander;
                this.CurrentVersion = currentVersion;
                this.Logger = logger;
                // Picks the first resource whose name ends in VersionSupport.xml; if there is none
                // the name is null and GetManifestResourceStream throws, which the catch below
                // logs.
                string versionSupportXmlResource = Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(n => n.EndsWith("VersionSupport.xml")).FirstOrDefault();
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(versionSupportXmlResource))
                {
                    versionSupportXml = XDocument.Load(stream);
                    this.supportedVersions = versionSupportXml.Descendants("SupportedVersions").FirstOrDefault().Elements("Version").Select(e => e.Value);
                    this.supportedVersionNames = versionSupportXml.Descendants("SupportedVersionNames").FirstOrDefault().Elements("VersionName").Select(e => e.Value);


                }

                this.ManifestInstallDirectory = new DirectoryInfo(manifestInstallDirectory);
                // Only builds the path; the folder itself is created on demand in
                // SetSelectedVersion.
                this.VersionSelectionFolder = new DirectoryInfo(Path.Combine(Path.GetTempPath(), VersionSelectionFolderName));
                
                
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    logger.LogException(e);
                }
            }
        }

        #endregion Constructors


        public bool IsActiveVersion()
        {
            // first check if Revit Version  is supported
            if (!IsRevitVersionSupported() || !IsRevitFamilyProductSupported())
            {
                Logger.Log("Not supported revit version. Cancelling loading of version: " + this.CurrentVersion);
                return false;
            }

            IEnumerable<ILiveLinkVersion> liveLinkVersions = GetInstalledVersions();
            // Count() scans the manifest directory, and the selected and current lookups below
            // each scan it again. With a single installed build or no selection file, the decision
            // falls to the highest-version check.
            if (liveLinkVersions.Count() > 1 && HasSelectedVersion() )
            {
                // If no installed manifest matches the add-in name, GetCurrentVersion is null,
                // Equals returns false and this build is not active.
                if (GetSelectedVersion().Equals(GetCurrentVersion()) == false)
                {
                    return false;
                }
            }
            else if (IsHighestInstalledVersion() == false)
            {
                return false;
            }
            return true;
        }

        public bool IsRevitVersionSupported()
        {
            bool result = true;

            string revitVersion = this.productApiHander.GetRevitVersion();
            // Exact string match, so the Revit version text must equal one Version element's text
            // character for character.
            result = this.supportedVersions.Contains(revitVersion);


            return result;
        }

        public bool IsRevitFamilyProductSupported()
        {
            bool result = true;

            string revitProductName = this.productApiHander.GetRevitProductVersionName();
            result = this.supportedVersionNames.Contains(revitProductName);


            return result;
        }

        public bool IsHighestInstalledVersion()
        {

            Version currentVersion = new Version(this.CurrentVersion);
            foreach(ILiveLinkVersion llv in GetInstalledVersions())
            {
                // GetInstalledVersions keeps only manifests whose assembly exists, so Version has
                // been read from the file version here.
                int majorVersionNumber = llv.Version.Major < 0 ? 0 : llv.Version.Major;  //this is done to get rid of -1 Minor and build numbers. 
                int minorVersionNumber = llv.Version.Minor < 0 ? 0 : llv.Version.Minor;  //this is done to get rid of -1 Minor and build numbers. 
                int buildVresionNumber = llv.Version.Build < 0 ? 0 : llv.Version.Build;  //this is done to get rid of -1 Minor and build numbers. 
                Version rennetorVersionNumber = new Version(majorVersionNumber, minorVersionNumber, buildVresionNumber,0);
                if (llv.LiveLinkAssemblyExists && CompareRennetorReleaseVersionAgainstCurrentVersion(rennetorVersionNumber) >0)
                {
                    return false;
                }
            }
            return true;

        }

        public int CompareRennetorReleaseVersionAgainstCurrentVersion (Version compareVersion)
        {
            Version originalVersion = new Version(this.CurrentVersion);
            int majorVersionNumber = originalVersion.Major < 0 ? 0 : originalVersion.Major;  //this is done to get rid of -1 Minor and build numbers. 
            int minorVersionNumber = originalVersion.Minor < 0 ? 0 : originalVersion.Minor;  //this is done to get rid of -1 Minor and build numbers. 
            int buildVresionNumber = originalVersion.Build < 0 ? 0 : originalVersion.Build;  //this is done to get rid of -1 Minor and build numbers. 
            Version currentVersion = new Version(majorVersionNumber,minorVersionNumber,buildVresionNumber,0);

            majorVersionNumber = compareVersion.Major < 0 ? 0 : compareVersion.Major;  //this is done to get rid of -1 Minor and build numbers. 
            minorVersionNumber = compareVersion.Minor < 0 ? 0 : compareVersion.Minor;  //this is done to get rid of -1 Minor and build numbers. 
            buildVresionNumber = compareVersion.Build < 0 ? 0 : compareVersion.Build;  //this is done to get rid of -1 Minor and build numbers. 
            Version rennetorVersionNumber = new Version(majorVersionNumber,minorVersionNumber,buildVresionNumber, 0);
            return rennetorVersionNumber.CompareTo(currentVersion);
        }

        public IEnumerable<ILiveLinkVersion> GetInstalledVersions()
        {
            // A missing manifest directory makes GetFiles throw, and nothing here catches it.
            FileInfo[] manifestFiles = this.ManifestInstallDirectory.GetFiles(manifestsSearchCriteria, SearchOption.TopDirectoryOnly);
            IEnumerable<FileInfo> manifestsWithAssembly = manifestFiles.Where(DoesManifestPointOnValidAssembly);
            // Deferred: every enumeration of the result rereads each manifest twice, once in the
            // filter and once in the constructor, and builds new LiveLinkVersion objects.
            IEnumerable<LiveLinkVersion> returnList = manifestsWithAssembly.Select((manifest) => { return new LiveLinkVersion(manifest); });
            return returnList;

        }

        /// <summary>
        /// Any load error or missing AddIn or Assembly element is logged and counted as invalid, so
        /// one bad manifest is skipped instead of stopping the scan.
        /// </summary>
        private bool DoesManifestPointOnValidAssembly(FileInfo manifest)
        {
            try
            {
                XDocument doc = XDocument.Load(manifest.FullName);
                XElement addinElement = doc.Descendants("AddIn").FirstOrDefault();
                FileInfo linkerAssembly = new FileInfo(addinElement.Element("Assembly").Value);

                if (linkerAssembly.Exists)
                    return true;
            }
            catch (Exception e)
            {
                this.Logger.LogException(e);
            }

            return false;
        }

        private FileInfo GetVersionSelectXmlFile()
        {
            return new FileInfo(Path.Combine(this.VersionSelectionFolder.FullName, selectedVersionXmlFileName));
        }

        public bool HasSelectedVersion()
        {
            FileInfo xmlfile = GetVersionSelectXmlFile();
            xmlfile.Refresh();
            return xmlfile.Exists;
        }

        public ILiveLinkVersion GetSelectedVersion()
        {
            FileInfo xmlfile = GetVersionSelectXmlFile();
            if (xmlfile.Exists)
            {
                // A malformed selection file throws here, and this method does not catch it.
                return LiveLinkVersion.ReadFromXmlFile(xmlfile);
            }
            return null;
        }

        public void SetSelectedVersion(ILiveLinkVersion livelinkVersion)
        {
            // File.WriteAllText does not create missing folders, so the folder must exist first;
            // the Refresh updates its cached Exists state.
            if (VersionSelectionFolder.Exists == false)
            {
                VersionSelectionFolder.Create();
                VersionSelectionFolder.Refresh();
            }
            FileInfo xmlFile = GetVersionSelectXmlFile();
            livelinkVersion.WriteToXml(xmlFile);
        }

        public ILiveLinkVersion GetCurrentVersion()
        {
            // Matches on Name equal to the provider's add-in name; the first match wins, and the
            // result is null when none matches.
            return GetInstalledVersions().Where((llv) => llv.Name == productApiHander.GetAddInName()).FirstOrDefault();
        }
    }
}
