/*
 * Holds AutoCAD version details as plain settable properties: numeric version parts plus text for
 * name, culture, version number and DWG version, with no logic filling or checking them here.
 */
namespace Rennetor.LiveLink.AutoCAD
{
    public class AutocadVersionInformation
    {
        #region Properties

        public string AcadVer { get; set; }
        public int Build { get; set; }
        public int Major { get; set; }
        public int MajorRevision { get; set; }
        public int Minor { get; set; }
        public int MinorRevision { get; set; }
        public int Revision { get; set; }

        public string CommonName { get; set; }
        public string Culture { get; set; }
        public string VersionNumber { get; set; }
        public string DwgVersion { get; set; }
        #endregion
    }
}
