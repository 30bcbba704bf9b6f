/*
 * Static helpers that prepare Revit views and read what they show. Named views are looked up, and
 * a missing one is created as an isometric 3D view. The synchronization and preview setups edit a
 * passed view in place in three steps: first every category that allows visibility control is
 * hidden, then room-boundary categories are reopened for adjacent elements only, and last the
 * categories of the elements to display are reopened with every other instance in them hidden. A
 * separate query collects unique ids of visible room-contained family instances, grouped by
 * category and clipped to an active section box. The Revit main window handle is cached in a
 * static field for foreground activation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RENNETOR.LiveLink.Revit.Interfaces;
using LiveLinkForRevitUtils.AssocHandling;
using Point = System.Drawing.Point;
using View = Autodesk.Revit.DB.View;

namespace LiveLinkForRevitUtils
{
    /// <summary>
    /// BoundingBox and RemoveSmallDetails take the implicit values 1 and 2.
    /// </summary>
    public enum ElementSimplification
    {
        None = 0,
        BoundingBox,
        RemoveSmallDetails,
    }

    /// <summary>
    /// HideAllBoundariesNotAdjacent passes these values to GetAllAdjacents and pairs Walls, Roofs,
    /// Floors, Ceiling and Columns with built-in categories, and Windows only when includeWindows
    /// is set.
    /// </summary>
    public enum SpatialBoundaryType
    {
        Walls = 0,
        Floors = 1,
        Ceiling = 2,
        Roofs = 3,
        Windows = 4,
        Columns = 5,
        CurtainWalls = 6
    }

    public enum Tier
    {
        FirstLevel,
        SecondLevel,
        Final
    }

    public static class ViewUtils
    {
        /// <summary>
        /// Reads AssocHandler.Logger on every access, so these helpers log to whatever logger that
        /// property returns at the time.
        /// </summary>
        public static ILogger Logger => AssocHandler.Logger;

        public static ViewFamilyType GetViewFamilyType(Document document, View view)
        {
            var viewFamilyType = (ViewFamilyType)null;
            ElementId typeId = view.GetTypeId();
            // Only ids above 1 are looked up, so the invalid id (-1) and ids 0 or 1 give null, as
            // does a type element that is not a ViewFamilyType.
            if (typeId.IntegerValue > 1)
                viewFamilyType = document.GetElement(typeId) as ViewFamilyType;
            return viewFamilyType;
        }

        /// <summary>
        /// Returns the first view of any type whose name matches exactly, so an existing non-3D
        /// view comes back as is and viewDetailLevel is then ignored. Only when no view matches
        /// does it create one, which edits the document and so needs an open transaction.
        /// </summary>
        public static View GetView(string viewName, Document document,
            ViewDetailLevel viewDetailLevel = ViewDetailLevel.Medium)
        {
            var view =
                (from v in new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>()
                 where v.Name == viewName
                 select v).FirstOrDefault();
            if (view == null)
            {
                try
                {
                    var sourceElements = new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)).ToElements();
                    // First throws when no ViewFamilyType is named exactly "3D View"; the catch
                    // logs that and rethrows.
                    var elementoId =
                        (from e in sourceElements
                         where e.Name == "3D View"
                         select e).First().Id;
                    view = View3D.CreateIsometric(document, elementoId);
                    // Arguments are eye, up and forward directions; up (1,1,1) and forward
                    // (1,1,-2) give 1+1-2 = 0, so they are perpendicular as the constructor
                    // requires.
                    var orientation = new ViewOrientation3D(new XYZ(1.0, -1.0, -1.0), new XYZ(1.0, 1.0, 1.0),
                        new XYZ(1.0, 1.0, -2.0));
                    var view3D = view as View3D;
                    view3D.SetOrientation(orientation);
                    view3D.SaveOrientation();
                    view3D.DetailLevel = viewDetailLevel;
                    // The name is applied last, after the orientation and detail level have been
                    // set on the new view.
                    view.Name = viewName;
                }
                catch (Exception ex)
                {
                    Logger.Log("Exception while creating view: " + viewName);
                    Logger.LogException(ex);
                    throw;
                }
            }

            return view;
        }

        /// <summary>
        /// Returns null when no view is named "{3D}" or when the match is not a View3D, because the
        /// as cast yields null instead of throwing.
        /// </summary>
        public static View3D GetDefault3DView(Document document)
        {
            var view =
                (from v in new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>()
                 where v.Name == "{3D}"
                 select v).FirstOrDefault();
            try
            {
                return view as View3D;
            }
            catch (Exception ex)
            {
                Logger.Log("Exception while retrieving default 3D view: ");
                Logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Matches ViewType exactly and returns an empty list when no view has that type.
        /// </summary>
        public static List<View> GetViews(Document document, ViewType viewType)
        {
            var views =
                from v in new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>()
                where v.ViewType == viewType
                select v;
            return views.ToList();
        }

        /// <summary>
        /// The three try blocks are independent, so a failure in one is logged and the next still
        /// runs. A missing "{3D}" view in the family document makes First throw inside the first
        /// block, and a null view3D ends the third block with an exception that is only logged.
        /// </summary>
        public static void HideAnnotationsInFamilyDocumentView3D(Document familyDocument, View3D view3D)
        {
            var cat = familyDocument.Settings.Categories[BuiltInCategory.OST_GenericAnnotation];
            try
            {
                var view = (from e in new FilteredElementCollector(familyDocument).OfClass(typeof(View3D)).ToElements()
                            where e.Name == "{3D}"
                            select e).First() as View3D;
                if (view != null && cat.get_AllowsVisibilityControl(view))
                    cat.set_Visible(view, false);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            try
            {
                if (view3D != null && cat.get_AllowsVisibilityControl(view3D))
                {
                    cat.set_Visible(view3D, false);
                    view3D.SetVisibility(familyDocument.Settings.Categories[BuiltInCategory.OST_GenericAnnotation], false);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            try
            {
                // HideCategoryTemporary is a temporary hide, unlike the permanent set_Visible
                // calls above.
                view3D.HideCategoryTemporary(familyDocument.Settings.Categories[BuiltInCategory.OST_Levels].Id);
                view3D.HideCategoryTemporary(familyDocument.Settings.Categories[BuiltInCategory.OST_VolumeOfInterest].Id);
                view3D.HideCategoryTemporary(familyDocument.Settings.Categories[BuiltInCategory.OST_CLines].Id);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Edits and returns the same view instance and needs an open transaction. Any exception,
        /// including a failed cast of CompiledElements, is logged and the view is returned with
        /// whatever steps had completed.
        /// </summary>
        public static View CreateViewForSynchronization(Document document, View view, ConfigurationSettings configurationSettings)
        {
            try
            {
                var configurationSettingsElementsCompiler = (ConfigurationSettingsElementsCompiler)configurationSettings.CompiledElements;
                // Every category that allows visibility control is turned off first; the later
                // steps switch back on only what must be seen.
                foreach (Category category in document.Settings.Categories)
                    if (category.get_AllowsVisibilityControl(view))
                        category.set_Visible(view, false);

                // When boundaries were shown, this flag makes HideAllOtherElements skip hiding
                // other wall and structural column instances, so the adjacent boundary walls and
                // columns shown just before stay visible.
                var bThereAreSpatialElements = false;
                if (configurationSettings.SynchronizeRoomBoundingElements)
                    if (configurationSettingsElementsCompiler.SpatialElementsIds.Count > 0)
                    {
                        HideAllBoundariesNotAdjacent(view, configurationSettingsElementsCompiler.SpatialElementsBoundaryAdjacency);
                        bThereAreSpatialElements = true;
                    }

                HideAllOtherElements(view, configurationSettingsElementsCompiler.NonSimplifiedElements, bThereAreSpatialElements);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return view;
        }

        /// <summary>
        /// Same setup without the boundary step. With an empty list every controllable category
        /// stays hidden.
        /// </summary>
        public static View CreateViewForSynchronization(Document document, View view, List<ElementId> elementsToDisplay)
        {
            try
            {
                foreach (Category category in document.Settings.Categories)
                    if (category.get_AllowsVisibilityControl(view))
                        category.set_Visible(view, false);

                HideAllOtherElements(view, elementsToDisplay);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return view;
        }

        /// <summary>
        /// Unlike the synchronization variant, the boundary step runs whenever spatial elements
        /// exist, without checking SynchronizeRoomBoundingElements. Elements from all three
        /// simplification groups are then shown, and the boundary flag is left false.
        /// </summary>
        public static View CreateViewForPreview(Document document, View view, IConfigurationSettings configurationSettings)
        {
            try
            {
                var configurationSettingsElementsCompiler = (ConfigurationSettingsElementsCompiler)configurationSettings.CompiledElements;
                foreach (Category category in document.Settings.Categories)
                    if (category.get_AllowsVisibilityControl(view))
                        category.set_Visible(view, false);

                if (configurationSettingsElementsCompiler.SpatialElementsIds.Count > 0)
                    HideAllBoundariesNotAdjacent(view, configurationSettingsElementsCompiler.SpatialElementsBoundaryAdjacency);

                var elementIdList = new List<ElementId>();
                elementIdList.AddRange(configurationSettingsElementsCompiler.NonSimplifiedElements);
                elementIdList.AddRange(configurationSettingsElementsCompiler.SimplifiedElements);
                elementIdList.AddRange(configurationSettingsElementsCompiler.BoundingBoxSimplifiedElements);
                // With no elements in any group, the view keeps only what the boundary step made
                // visible.
                if (elementIdList.Count > 0)
                    HideAllOtherElements(view, elementIdList);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return view;
        }

        /// <summary>
        /// For each boundary category, shows it only with the elements adjacent to the spatial
        /// elements, or turns it off when none are adjacent. Both callers here use the default, so
        /// windows keep the hidden state set earlier.
        /// </summary>
        private static void HideAllBoundariesNotAdjacent(View view,
            ISpatialElementsBoundaryAdjacency spatialElementsBoundaryAdjacencyImplementer, bool includeWindows = false)
        {
            var boundaryAdjacency = (SpatialElementsBoundaryAdjacency)spatialElementsBoundaryAdjacencyImplementer;
            var adjacentWallIds = boundaryAdjacency.GetAllAdjacents(SpatialBoundaryType.Walls).ToList();
            HideAllOtherBoundaryElements(adjacentWallIds, view, BuiltInCategory.OST_Walls);
            var adjacentRoofIds = boundaryAdjacency.GetAllAdjacents(SpatialBoundaryType.Roofs).ToList();
            HideAllOtherBoundaryElements(adjacentRoofIds, view, BuiltInCategory.OST_Roofs);
            var adjacentFloorIds = boundaryAdjacency.GetAllAdjacents(SpatialBoundaryType.Floors).ToList();
            HideAllOtherBoundaryElements(adjacentFloorIds, view, BuiltInCategory.OST_Floors);
            var adjacentCeilingIds = boundaryAdjacency.GetAllAdjacents(SpatialBoundaryType.Ceiling).ToList();
            HideAllOtherBoundaryElements(adjacentCeilingIds, view, BuiltInCategory.OST_Ceilings);
            var adjacentColumnIds = boundaryAdjacency.GetAllAdjacents(SpatialBoundaryType.Columns).ToList();
            HideAllOtherBoundaryElements(adjacentColumnIds, view, BuiltInCategory.OST_StructuralColumns);
            if (!includeWindows)
                return;
            var adjacentWindowIds = boundaryAdjacency.GetAllAdjacents(SpatialBoundaryType.Windows).ToList();
            HideAllOtherBoundaryElements(adjacentWindowIds, view, BuiltInCategory.OST_Windows);
        }

        /// <summary>
        /// With a non-empty list, the category is turned on, the listed elements are unhidden, and
        /// every other non-type instance of the category is hidden. With an empty list, the whole
        /// category is turned off.
        /// </summary>
        private static void HideAllOtherBoundaryElements(List<ElementId> boundaryElementsToShow, View view,
            BuiltInCategory builtInCategory)
        {
            if (boundaryElementsToShow.Count > 0)
            {
                view.Document.Settings.Categories[builtInCategory].set_Visible(view, true);
                view.UnhideElements(boundaryElementsToShow);
                var wherePasses = new FilteredElementCollector(view.Document).OfCategory(builtInCategory)
                    .WhereElementIsNotElementType()
                    .WherePasses(new ExclusionFilter(boundaryElementsToShow));
                var elementIds = wherePasses.ToElementIds();
                if (elementIds.Count > 0)
                    view.HideElements(elementIds);
            }
            else
            {
                view.Document.Settings.Categories[builtInCategory].set_Visible(view, false);
            }
        }

        /// <summary>
        /// Each entry maps a category id to element ids. The category is read from the first id of
        /// each list, so every list must be non-empty and its first id must resolve to an element.
        /// Listed elements are always unhidden, even when hiding the rest is skipped.
        /// </summary>
        private static void HideAllOtherElements(View view,
            Dictionary<ElementId, List<ElementId>> elementsToDisplay, bool boundaryElementsAlreadyVisisble)
        {
            // Only walls and structural columns are exempted by the boundary flag; roofs, floors
            // and ceilings in the dictionary still get their other instances hidden.
            var elementIdList = new List<ElementId>
            {
                view.Document.Settings.Categories[BuiltInCategory.OST_Walls].Id,
                view.Document.Settings.Categories[BuiltInCategory.OST_StructuralColumns].Id
            };
            foreach (var keyValuePair in elementsToDisplay)
            {
                var category = view.Document.GetElement(keyValuePair.Value[0]).Category;
                category.set_Visible(view, true);
                view.UnhideElements(keyValuePair.Value);
                if (boundaryElementsAlreadyVisisble && elementIdList.Contains(category.Id))
                    continue;
                var exclusionFilter = new ExclusionFilter(keyValuePair.Value);
                var wherePasses = new FilteredElementCollector(view.Document).OfCategoryId(category.Id)
                    .WhereElementIsNotElementType()
                    .WherePasses(exclusionFilter);
                var elementIds = wherePasses.ToElementIds();
                if (elementIds.Count > 0)
                    view.HideElements(elementIds);
            }
        }

        /// <summary>
        /// Groups ids by category before delegating. Example: wall ids w1, w2 and door id d1 become
        /// {Walls: [w1, w2], Doors: [d1]}. Every id must resolve to an element that has a category,
        /// or the call throws.
        /// </summary>
        private static void HideAllOtherElements(View view,
            List<ElementId> elementsToDisplay, bool boundaryElementsAlreadyVisisble = false)
        {
            var elementsDictionary = new Dictionary<ElementId, List<ElementId>>();
            foreach (var elementId in elementsToDisplay)
            {
                var element = view.Document.GetElement(elementId);
                var category = element.Category;
                var id = category.Id;
                if (!elementsDictionary.ContainsKey(id))
                    elementsDictionary.Add(id, new List<ElementId>());
                elementsDictionary[id].Add(elementId);
            }

            HideAllOtherElements(view, elementsDictionary, boundaryElementsAlreadyVisisble);
        }

        /// <summary>
        /// Bounds are inclusive on every axis, and a null box gives false. Example: with Min
        /// (0,0,0) and Max (10,10,10), the point (10,5,0) counts as inside because it equals the
        /// bounds.
        /// </summary>
        public static bool IsPointInside(XYZ point, BoundingBoxXYZ bounds)
        {
            if (bounds == null)
                return false;
            if (bounds.Min.X > point.X || bounds.Max.X < point.X)
                return false;
            if (bounds.Min.Y > point.Y || bounds.Max.Y < point.Y)
                return false;
            if (bounds.Min.Z > point.Z || bounds.Max.Z < point.Z)
                return false;
            return true;
        }

        /// <summary>
        /// Keys are category integer ids and values are element unique ids. Cast&lt;Room&gt; throws
        /// when any spatial element is not a Room. With a 3D view whose section box is active, the
        /// instances are first reduced to those inside the box.
        /// </summary>
        public static Dictionary<int, List<string>> GetVisibleElementsInView(View view,
            List<SpatialElement> spatialElements)
        {
            var document = view.Document;
            var visibleElementsInView = new Dictionary<int, List<string>>();
            var roomFamilyInstances = SpatialElementUtils.GetFamilyInstancesContainedInRooms(view.Document, 
                spatialElements.Cast<Room>().ToList());
            if (view.ViewType == ViewType.ThreeD)
            {
                var familyInstancesInSectionBox = new Dictionary<Room, List<ElementId>>();
                if (view is View3D view3D && view3D.IsSectionBoxActive)
                {
                    var clippedWithinCropBox = view3D.GetSectionBox();
                    // Section box Min and Max are expressed in the box's own coordinates, and its
                    // Transform maps them to model space, so the inverse brings model points into
                    // the same frame before comparing.
                    var toBoxLocal = clippedWithinCropBox.Transform.Inverse;
                    foreach (var keyValuePair in roomFamilyInstances)
                    foreach (var elementId in keyValuePair.Value)
                    {
                        var element = view.Document.GetElement(elementId);
                        if (element == null) continue;
                        // Only point- and curve-located elements can pass; an element with any
                        // other location is dropped from the box-filtered map.
                        switch (element.Location)
                        {
                            case LocationPoint locationPoint:
                            {
                                if (!IsPointInside(toBoxLocal.OfPoint(locationPoint.Point), clippedWithinCropBox))
                                    continue;
                                if (!familyInstancesInSectionBox.ContainsKey(keyValuePair.Key))
                                    familyInstancesInSectionBox.Add(keyValuePair.Key, new List<ElementId>());
                                familyInstancesInSectionBox[keyValuePair.Key].Add(elementId);
                                break;
                            }
                            case LocationCurve locationCurve:
                            {
                                // A curve is kept when at least one endpoint lies in the box, so a
                                // curve crossing the box with both ends outside is dropped.
                                if (!IsPointInside(toBoxLocal.OfPoint(locationCurve.Curve.GetEndPoint(0)), clippedWithinCropBox) &&
                                    !IsPointInside(toBoxLocal.OfPoint(locationCurve.Curve.GetEndPoint(1)), clippedWithinCropBox))
                                    continue;
                                if (!familyInstancesInSectionBox.ContainsKey(keyValuePair.Key))
                                    familyInstancesInSectionBox.Add(keyValuePair.Key, new List<ElementId>());
                                familyInstancesInSectionBox[keyValuePair.Key].Add(elementId);
                                break;
                            }
                        }
                    }

                    // Rooms with no instance inside the box no longer appear in the map.
                    roomFamilyInstances = familyInstancesInSectionBox;
                }
            }

            foreach (var keyValuePair in roomFamilyInstances)
            foreach (var elementId in keyValuePair.Value)
            {
                var element = document.GetElement(elementId);
                if (element == null) continue;
                var uniqueId = element.UniqueId;
                var id = element.Category.Id;
                var integerValue = id.IntegerValue;
                // The category key is added before the visibility check, so the result can hold
                // categories whose lists stay empty.
                if (!visibleElementsInView.ContainsKey(integerValue))
                    visibleElementsInView.Add(id.IntegerValue, new List<string>());
                // An element counts only when its category is visible in the view and the element
                // itself is not hidden there; the Contains check keeps each unique id once per
                // category.
                if (view.GetVisibility(element.Category) && !element.IsHidden(view) &&
                    !visibleElementsInView[integerValue].Contains(uniqueId))
                    visibleElementsInView[integerValue].Add(uniqueId);
            }

            return visibleElementsInView;
        }

        /// <summary>
        /// Filled on the first ActivateRevitApplication call and reused afterwards without being
        /// refreshed.
        /// </summary>
        private static IntPtr RevitWindowHandle = IntPtr.Zero;

        public static IntPtr GetRevitWindowHandle()
        {
            // MainWindowHandle is IntPtr.Zero when the current process has no main window.
            return System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
        }

        /// <summary>
        /// Brings the cached window to the foreground, moves the cursor to the window's centre,
        /// nudges it one pixel, then restores the original position. Example: a rect with left 100,
        /// right 1100, top 50 and bottom 850 gives (600,450), then (601,449). Any exception is
        /// logged and not rethrown.
        /// </summary>
        public static void ActivateRevitApplication()
        {
            try
            {
                if (RevitWindowHandle == IntPtr.Zero)
                    RevitWindowHandle = GetRevitWindowHandle();
                Win32.SetForegroundWindow(RevitWindowHandle);
                var revt = new Win32.RECT();
                if (Win32.GetWindowRect(RevitWindowHandle, out revt))
                {
                    var position = Cursor.Position;
                    Cursor.Position = new Point(revt.left + (revt.right - revt.left) / 2,
                        revt.top + (revt.bottom - revt.top) / 2);
                    Cursor.Position = new Point(Cursor.Position.X + 1, Cursor.Position.Y - 1);
                    Cursor.Position = position;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }

    /// <summary>
    /// P/Invoke declarations for user32 window functions.
    /// </summary>
    internal class Win32
    {
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr windowHandle);

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr child, string className,
            string windowTitle);

        [DllImport("user32.dll")]
        public static extern bool SetWindowText(IntPtr handle, string text);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr windowHandle, out RECT revt);

        /// <summary>
        /// Fields follow the Win32 RECT order of left, top, right and bottom, which GetWindowRect
        /// fills through the out parameter.
        /// </summary>
        public struct RECT
        {
            public int left, top, right, bottom;
        }
    }
}
