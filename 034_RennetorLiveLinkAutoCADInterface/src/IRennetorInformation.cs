/*
 * Version and location details for the installed Rennetor product: file and product versions, plus
 * install, documentation and preferences paths. Two flags record whether the LiveLink version is
 * current, in general and exactly.
 */
using System;
using System.Diagnostics;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface IRennetorInformation
    {
        Version RennetorFileVersion { get; set; }
        Version RennetorProductVersion { get; set; }
        string DocumentationRoot { get; set; }
        FileVersionInfo FileVersion { get; set; }
        string HtmlDocumentationPath { get; set; }
        string InstallRoot { get; set; }
        bool IsCurrentLiveLinkVersion { get; set; }
        bool IsCurrentLiveLinkVersionExact { get; set; }
        string PdfDocumentationPath { get; set; }
        string PreferencesLocation { get; set; }
        string VersionFolder { get; set; }
    }
}
