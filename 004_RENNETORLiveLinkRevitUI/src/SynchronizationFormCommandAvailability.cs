/*
 * Enables the linked command only while Revit has an active document; when no document is open,
 * IsCommandAvailable returns false.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RENNETOR.LiveLink.Revit.UI
{
    class SynchronizationFormCommandAvailability : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData.ActiveUIDocument == null)
            {
                return false;
            }
            return true;
        }
    }
}
