/*
 * Makes a Revit command available only while Revit has no active UI document, such as before any
 * model is opened.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace RENNETOR.LiveLink.Revit.UI
{
    class CommandsAvailabilityNoDoc : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return applicationData.ActiveUIDocument == null;
        }
    }
}
