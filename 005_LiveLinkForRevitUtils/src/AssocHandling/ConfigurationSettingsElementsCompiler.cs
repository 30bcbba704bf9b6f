/*
 * Sorts the elements and rooms picked in a Revit document into the lists that a synchronization
 * run reads. AddElements looks up each selected element and keeps those whose category is
 * selected. It files their ids by detail level, records which ones are also marked for creation,
 * and appends to the lists on every call. AddRooms replaces the spatial elements with the selected
 * rooms on the selected levels and computes their boundary adjacency. The document is borrowed
 * from the caller for the object's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace LiveLinkForRevitUtils.AssocHandling
{
    public class ConfigurationSettingsElementsCompiler : IConfigurationSettingsElementsCompiler,IDisposable
    {
        private List<ElementId> boundingBoxSimplifiedElements = new List<ElementId>();
        private bool containsElementsForSynchronization;
        private List<ElementId> nonSimplifiedElements = new List<ElementId>();
        private readonly Document document;
        private List<ElementId> simplifiedElements = new List<ElementId>();
        private List<SpatialElement> spatialElements = new List<SpatialElement>();
        private List<string> spatialElementsIds;
        private ISpatialElementsBoundaryAdjacency spatialElementsBoundaryAdjacency;
        private List<string> createElementSelections = new List<string>();

        public void Dispose()
        {
            // The document belongs to the caller, so it is not disposed here.
        }

        public ConfigurationSettingsElementsCompiler(Document document)
        {
            this.document = document;
        }

        public List<string> CreateElementSelections
        {
            get
            {
                return createElementSelections;
            }
            set
            {
                createElementSelections = value;
            }
        }

        public List<string> SpatialElementsIds
        {
            get { return spatialElementsIds; }
            set { spatialElementsIds = value; }
        }

        public void AddElements(List<string> selectedElements, List<int> selectedCategories,
            List<Tuple<string, DetailLevel>> SelectedElementDetails, List<string> createElementSelections, List<int> createCategorySelections)
        {
            // The map is keyed by element id string; a duplicate id in SelectedElementDetails
            // makes ToDictionary throw an ArgumentException.
            var elementDetailsDictionary = SelectedElementDetails.ToDictionary(tuple => tuple.Item1);
            foreach (string selection in selectedElements)
            {
                Element element = document.GetElement(selection);
                // Ids that resolve to no element, or to an element without a category, are skipped
                // without any error.
                if (element == null || element.Category == null)
                    continue;
                Category elementCategory = element.Category;
                int categoryId = elementCategory.Id.IntegerValue;
                if (selectedCategories.Contains(categoryId))
                {
                    // This flag is set as soon as any element falls in a selected category,
                    // whichever list, if any, it lands in below.
                    containsElementsForSynchronization = true;
                    // Elements with no entry in the details map default to BoundingBox. A detail
                    // level other than the two handled cases adds the element to neither list.
                    DetailLevel detailLevel = DetailLevel.BoundingBox;
                    if (elementDetailsDictionary.ContainsKey(selection))
                        detailLevel = elementDetailsDictionary[selection].Item2;
                    switch (detailLevel)
                    {
                            case DetailLevel.BoundingBox: boundingBoxSimplifiedElements.Add(element.Id);
                            break;
                            case DetailLevel.Original: nonSimplifiedElements.Add(element.Id);
                            break;
                    }
                    // Both the category and the element must be chosen for creation. The parameter
                    // createElementSelections shadows the field, so the check reads the parameter.
                    // The Add goes through the property to the field and stores the element's
                    // UniqueId rather than the selection string.
                    if (createCategorySelections.Contains(categoryId) && createElementSelections.Contains(selection))
                    {
                        CreateElementSelections.Add(element.UniqueId);
                    }
                }
            }
        }

        public void AddRooms(List<string> selectedRooms, List<int> selectedLevels)
        {
            // This replaces the earlier spatial element list instead of appending to it. A room is
            // kept only when the integer id of its level is in selectedLevels, and the adjacency
            // below is computed from this filtered list.
            spatialElements = (SpatialElementUtils.GetSpatialElementsByUniqueIds(document, selectedRooms, true)
                .Where(se => selectedLevels.Contains(se.LevelId.IntegerValue))).ToList();
            SpatialElementsIds = spatialElements.Select(se => se.UniqueId).ToList();
            spatialElementsBoundaryAdjacency = SpatialElementUtils.GetAdjacentBoundaries(document, spatialElements);
        }

        public List<ElementId> NonSimplifiedElements
        {
            get { return nonSimplifiedElements; }
        }

        public List<ElementId> BoundingBoxSimplifiedElements
        {
            get { return boundingBoxSimplifiedElements; }
        }

        public List<ElementId> SimplifiedElements
        {
            get { return simplifiedElements; }
        }

        public List<SpatialElement> SpatialElements
        {
            get { return spatialElements; }
        }

        public ISpatialElementsBoundaryAdjacency SpatialElementsBoundaryAdjacency
        {
            get { return spatialElementsBoundaryAdjacency; }
        }

        public bool ContainsElementsForSynchronization
        {
            get { return containsElementsForSynchronization; }
        }
    }
}
