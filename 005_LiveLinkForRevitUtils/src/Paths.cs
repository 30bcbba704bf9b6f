/*
 * Paths of the Revit files the geometry export needs.
 */
using System.IO;
using Autodesk.Revit.DB;

namespace LiveLinkForRevitUtils
{
    public static class Paths
    {
        /// <summary>
        /// The conceptual mass family template under the application's family template folder,
        /// metric or imperial after the document's display units.
        /// </summary>
        public static string GetConceptualMassTemplate(Document document)
        {
            var templateName = UnitHandler.GetDisplayCulture(document) == UnitHandler.DisplayCulture.Metric ? "Metric Mass.rft" : "Mass.rft";
            return Path.Combine(document.Application.FamilyTemplatePath, "Conceptual Mass", templateName);
        }
    }
}
