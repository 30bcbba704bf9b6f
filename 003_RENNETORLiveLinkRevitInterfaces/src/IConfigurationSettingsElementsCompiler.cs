/*
 * Receives rooms with their levels, and elements with categories, detail levels and
 * selection-creation lists. It then exposes spatial element ids, their boundary adjacency, and a
 * flag for whether it holds elements to synchronize.
 */
using System;
using System.Collections.Generic;

namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface IConfigurationSettingsElementsCompiler
    {
        bool ContainsElementsForSynchronization { get; }
        void AddRooms(List<string> selectedRooms, List<int> selectedLevels);
        void AddElements(List<string> SelectedElements, List<int> SelectedCategories, List<Tuple<string, DetailLevel>> SelectedElementDetails, List<string> createElementSelections, List<int> createCategorySelections);

        ISpatialElementsBoundaryAdjacency SpatialElementsBoundaryAdjacency { get;}
        List<string> SpatialElementsIds { get; set; }
    }
}
