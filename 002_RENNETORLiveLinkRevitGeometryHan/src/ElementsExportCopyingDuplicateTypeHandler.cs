using Autodesk.Revit.DB;

namespace RENNETOR.LiveLink.Revit.GeometryHandling
{
    /// <summary>
    ///     Duplicate type handler used to deal with duplicate types when copying elements for export.
    /// </summary>
    internal class ElementsExportCopyingDuplicateTypeHandler : IDuplicateTypeNamesHandler
    {
        /// <summary>
        /// Implement this method to indicate whether to use source type or
        /// destination type when types with the same name are being copied
        /// from source document to destination document.
        /// </summary>
        public DuplicateTypeAction OnDuplicateTypeNamesFound(
            DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }
    }
}
