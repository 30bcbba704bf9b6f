/*
 * Answers questions about a Revit model's rooms and other spatial elements: which ones sit on a
 * level, contain a point, or match a name or id, and which model elements belong to or bound each
 * room. Family instances, imported CAD instances, windows, stairs and curtain-wall parts are
 * turned into IElementInfo records built by the nested IElementInfoImplementer and are mostly
 * keyed by room UniqueId. GetAdjacentBoundaries drives the geometric analysis by sorting each
 * room's bounding subfaces by host category, and GetAdjacentCurtains reads its result, while
 * GetWindowsForRooms builds on the room overload of GetAdjacentWindows. No state is shared between
 * calls: every method starts its own FilteredElementCollector queries, so the results reflect the
 * document at the moment of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace LiveLinkForRevitUtils
{
    /// <summary>
    /// Holds only static helpers and one nested record type, with no fields, so its methods can be
    /// called in any order and do not depend on one another except where one method calls another
    /// directly.
    /// </summary>
    public class SpatialElementUtils
    {
        /// <summary>
        /// Scans every SpatialElement in the document and keeps those whose LevelId equals the
        /// given level's Id. With onlyRooms true, only Room instances pass, so areas and spaces on
        /// that level are dropped; with false, every spatial element on the level is returned. The
        /// result follows collector order and is an empty list when nothing matches.
        /// </summary>
        public static List<SpatialElement> GetSpatialElementsByLevel(Document document, Level level, bool onlyRooms = true)
        {
            var spatialElementList = new List<SpatialElement>();
            var collector = new FilteredElementCollector(document);

            var spatialElements = collector.OfClass(typeof(SpatialElement));
            // The level test runs in memory through LINQ after the class filter, so every spatial
            // element in the document is loaded and compared, not only those on the level.
            var filteredSpatialElements = spatialElements.Where(e => e.LevelId == level.Id);
            foreach (var room in filteredSpatialElements.Cast<SpatialElement>())
            {
                // These two branches cover both values of onlyRooms: true adds only rooms and
                // skips anything else, and false adds every element regardless of its type.
                if (onlyRooms == true && (room is Room))
                {
                    spatialElementList.Add(room);
                }
                else if (onlyRooms == false)
                {
                    spatialElementList.Add(room);
                }
            }
            return spatialElementList;
        }

        /// <summary>
        /// Returns the UniqueId of every Room in the document on all levels and phases. Other
        /// spatial elements are skipped, and an empty list comes back when the model has no rooms.
        /// </summary>
        public static List<String> GetUniqueIdsOfAllRooms(Document document)
        {
            var roomUniqueIdList = new List<String>();
            var collector = new FilteredElementCollector(document);
            var spatialElements = collector.OfClass(typeof(SpatialElement));
            foreach (var room in spatialElements.Cast<SpatialElement>())
            {
                if (room is Room)
                {
                    roomUniqueIdList.Add(room.UniqueId);
                }
            }
            return roomUniqueIdList;
        }

        /// <summary>
        /// Chooses elements by testing the point against each element's bounding box as seen in the
        /// given view, not against the true room boundary. For an L-shaped room, a point in the
        /// empty corner of its box still matches. Then it applies the same onlyRooms rule as
        /// GetSpatialElementsByLevel.
        /// </summary>
        public static List<SpatialElement> GetSpatialElementsByXYZ(View view, XYZ point, bool onlyRooms = true)
        {
            var spatialElementList = new List<SpatialElement>();
            var collector = new FilteredElementCollector(view.Document);
            // The box comes from get_BoundingBox(view), so what counts as inside depends on the
            // view that is passed, and ViewUtils.IsPointInside decides the actual containment
            // test.
            var spatialElements = collector.OfClass(typeof(SpatialElement)).Where(e => ViewUtils.IsPointInside(point, e.get_BoundingBox(view)));

            foreach (var room in spatialElements.Cast<SpatialElement>())
            {
                if (onlyRooms == true && (room is Room))
                {
                    spatialElementList.Add(room);
                }
                else if (onlyRooms == false)
                {
                    spatialElementList.Add(room);
                }
            }
            return spatialElementList;
        }

        /// <summary>
        /// Returns the first spatial element whose Name equals the given string with ordinary,
        /// case-sensitive string equality, or null when none matches. If several elements share the
        /// name, the first in collector order wins. Each call scans all spatial elements in the
        /// document.
        /// </summary>
        public static SpatialElement GetSpatialElementByName ( Document document, string spatialElementName )
        {
            var collector = new FilteredElementCollector(document);
            return collector.OfClass(typeof(SpatialElement)).Where(e => e.Name == spatialElementName).FirstOrDefault() as SpatialElement;
        }

        /// <summary>
        /// Finds a spatial element by linear scan, comparing UniqueId strings exactly. It returns
        /// null when no spatial element carries that id, including when the id belongs to an
        /// element of another class.
        /// </summary>
        public static SpatialElement GetSpatialElementByUniqueId(Document document, string uniqueId)
        {
            var collector = new FilteredElementCollector(document);
            return collector.OfClass(typeof(SpatialElement)).Where(e => e.UniqueId == uniqueId).FirstOrDefault() as SpatialElement;
        }

        /// <summary>
        /// Matches on the integer value of the element id and returns null when no spatial element
        /// has that value.
        /// </summary>
        public static SpatialElement GetSpatialElementById(Document document, int spatialElementId)
        {
            var collector = new FilteredElementCollector(document);
            return collector.OfClass(typeof(SpatialElement)).Where(e => e.Id.IntegerValue == spatialElementId).FirstOrDefault() as SpatialElement;
        }

        /// <summary>
        /// Runs one full name lookup per entry, so cost grows with names times spatial elements.
        /// With onlyRooms true, a name that matches nothing gives null, which fails the Room test
        /// and drops out. With onlyRooms false, that null is appended, so callers can receive null
        /// entries in the list. Duplicate names in the input produce duplicate entries.
        /// </summary>
        public static List<SpatialElement> GetSpatialElementsByNames ( Document document, List<string> spatialElementNames, bool onlyRooms = true)
        {
            var spatialElementList = new List<SpatialElement>();
            foreach ( var spatialElementName in spatialElementNames )
            {
                var spatialElement = GetSpatialElementByName(document, spatialElementName);
                // A name whose first match is an area or space is skipped here even if a room with
                // the same name exists later in collector order, because only the first match is
                // ever fetched.
                if ( onlyRooms == true && (spatialElement is Room) )
                {
                    spatialElementList.Add(spatialElement);
                }
                else if ( onlyRooms == false )
                {
                    spatialElementList.Add(spatialElement);
                }
            }
            return spatialElementList;
        }
        
        /// <summary>
        /// Behaves like GetSpatialElementsByNames but looks up each UniqueId. Unknown ids are
        /// skipped when onlyRooms is true and become null entries when it is false, and the output
        /// keeps the input order.
        /// </summary>
        public static List<SpatialElement> GetSpatialElementsByUniqueIds(Document document, List<string> uniqueIds, bool onlyRooms = true)
        {
            var spatialElementList = new List<SpatialElement>();
            foreach (var uniqueId in uniqueIds)
            {
                var spatialElement = GetSpatialElementByUniqueId(document, uniqueId);
                if (onlyRooms == true && (spatialElement is Room))
                {
                    spatialElementList.Add(spatialElement);
                }
                else if (onlyRooms == false)
                {
                    spatialElementList.Add(spatialElement);
                }
            }
            return spatialElementList;
        }

        /// <summary>
        /// Unlike the name and UniqueId variants, this one makes a single pass over all spatial
        /// elements and keeps those whose Id is in the list. The result follows collector order
        /// rather than input order. Ids that match nothing are silently omitted and never become
        /// null entries, and repeating an id in the input does not repeat it in the output.
        /// </summary>
        public static List<SpatialElement> GetSpatialElementsByIds(Document document, List<ElementId> spatialElementIds, bool onlyRooms = true)
        {
            var spatialElementList = new List<SpatialElement>();
            var collector = new FilteredElementCollector(document);
            // List.Contains is a linear search, so this filter costs spatial elements times ids.
            // The empty list created above is replaced here.
            spatialElementList = collector.OfClass(typeof(SpatialElement)).Where(se => spatialElementIds.Contains(se.Id)).Cast<SpatialElement>().ToList();
            if (onlyRooms)
            {
                return spatialElementList.Where(se => se is Room).ToList();
            }
            else
            {
                return spatialElementList;
            }
        }


        /// <summary>
        /// Maps each given room to the ids of family instances inside or next to it. First every
        /// instance of every FamilySymbol is gathered. Then only elements that are New or Existing
        /// in the first room's phase are kept, and each room gets the FamilyInstances that
        /// IsFamilyInstanceAssociatedWithRoom accepts for it. A door can appear under both rooms it
        /// joins. A null or empty room list returns an empty dictionary, and a room listed twice
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public static Dictionary<Room, List<ElementId>> GetFamilyInstancesContainedInRooms( Document document,  List<Room> rooms)
        {
            var familyInstancesRoomDict = new Dictionary<Room, List<ElementId>>();

            if (rooms == null || rooms.Count == 0)
            {
                return familyInstancesRoomDict;
            }

            var collector = new FilteredElementCollector(document);
            // Every loaded family type is collected so that a FamilyInstanceFilter can be run for
            // each one. The union of those results is all placed instances of all types.
            var famSymbols = (from FamilySymbol f in collector.OfClass(typeof(FamilySymbol)).ToElements()
                              select f).ToList();

            var allFamilyInstances = new List<Element>();
            foreach (var familySymbol in famSymbols)
            {
                var famFilter = new FamilyInstanceFilter(document, familySymbol.Id);
                var secondCollector = new FilteredElementCollector(document);
                // Each type gets a fresh collector because WherePasses narrows the collector it is
                // called on, and reusing one would stack the filters.
                allFamilyInstances.AddRange(secondCollector.WherePasses(famFilter));
            }

            // Only one phase is used for all rooms. It comes from the ROOM_PHASE parameter of
            // rooms[0], and the loop ends as soon as that parameter is found. If the id does not
            // resolve to a Phase, the as-cast leaves phase null.
            Phase phase = null;

            //Find phase of the rooms
            foreach (var room in rooms)
            {
                if(phase == null)
                {
                    var phaseParam = rooms[0].get_Parameter(BuiltInParameter.ROOM_PHASE);
                    if(phaseParam != null)
                    {
                        var phaseElemId = phaseParam.AsElementId();
                        var ele = document.GetElement(phaseElemId);
                        phase = ele as Phase;
                        break;
                    }
                }
            }

            // Keeps only elements whose status in the chosen phase is New or Existing, so elements
            // that are demolished, temporary or absent in that phase are left out.
            var filteredFamilyInstances = allFamilyInstances.Where( fi => fi.GetPhaseStatus(phase.Id) == ElementOnPhaseStatus.New || fi.GetPhaseStatus(phase.Id) == ElementOnPhaseStatus.Existing).ToList();

            foreach (var room in rooms)
            {
                List<ElementId> familyInstanceIdList = new List<ElementId>();
                // The entry is added before it is filled, so every input room appears in the
                // result, with an empty list when nothing is associated or no phase was found.
                familyInstancesRoomDict.Add(room, familyInstanceIdList);

                if (phase != null)
                {
                    // The is-check drops non-FamilyInstance elements before the association test,
                    // which needs the FamilyInstance room properties.
                    familyInstanceIdList.AddRange( from fi in filteredFamilyInstances
                                                    where ( fi is FamilyInstance 
                                                        && IsFamilyInstanceAssociatedWithRoom(fi as FamilyInstance,phase, room) ) 
                                                    select fi.Id);
                }

            }

            return familyInstancesRoomDict;
        }

        /// <summary>
        /// Builds, for each room UniqueId, IElementInfo records for the family instances tied to
        /// that room, minus excluded categories, plus non-linked imported CAD instances whose
        /// origin falls in the room's box. An instance tied to several rooms is listed only under
        /// the first such room in input order. Progress runs from 0 to 1 while types are scanned,
        /// resets to 0, then runs from 0 to 1 again over the rooms. A null or empty room list
        /// returns an empty dictionary before any progress is reported.
        /// </summary>
        public static Dictionary<string, List<IElementInfo>> GetFamilyInstancesContainedInRooms(Document document,
                                                                                                List<Room> rooms,
                                                                                                List<ElementId> categoriesToExclude,
                                                                                                IProgressPresenter progressPresenter = null,
                                                                                                ILocalization localization = null)
        {
            var familyInstancesRoomDict = new Dictionary<string, List<IElementInfo>>();

            if (rooms == null || rooms.Count == 0)
            {
                return familyInstancesRoomDict;
            }

            var collector = new FilteredElementCollector(document);
            var famSymbols = collector.OfClass(typeof(FamilySymbol)).ToElements().OfType<FamilySymbol>().ToList();

            var allFamilyInstances = new List<Element>();
            var numOfFamSymbols = famSymbols.Count;

            // Each family type adds an equal share of progress. With 4 types, each adds 0.25 and
            // the total reaches 1.0 after the last. With no types, the double division gives
            // infinity without throwing, and since the loop never runs the value is never used.
            double famSymbolPerc = 1.0 / numOfFamSymbols;
            double totalPercentage = 0.0;

            // The message needs both the presenter and the localization, while the progress values
            // below only need the presenter.
            if ( progressPresenter != null && localization != null )
            {
                progressPresenter.ProgressMessage = localization.Localize("Scanning_for_components");
            }

            foreach (var familySymbol in famSymbols)
            {
                var famFilter = new FamilyInstanceFilter(document, familySymbol.Id);
                var secondCollector = new FilteredElementCollector(document);
                allFamilyInstances.AddRange(secondCollector.WherePasses(famFilter));
                if (progressPresenter != null)
                {
                    totalPercentage += famSymbolPerc;
                    progressPresenter.ProgressValue = totalPercentage;
                }
            }

            if (progressPresenter != null)
            {
                // Clears the bar between the scanning stage and the per-room stage so that the
                // second stage again starts from zero.
                progressPresenter.ProgressValue = 0.0;
            }

            Phase phase = null;

            //Find phase of the rooms
            foreach (var room in rooms)
            {
                if (phase == null)
                {
                    var phaseParam = rooms[0].get_Parameter(BuiltInParameter.ROOM_PHASE);
                    if (phaseParam != null)
                    {
                        var phaseElemId = phaseParam.AsElementId();
                        var ele = document.GetElement(phaseElemId);
                        phase = ele as Phase;
                        break;
                    }
                }
            }

            // First find the imports and associate them 
            var importCol = new FilteredElementCollector(document);
            // All ImportInstance elements are gathered up front and grouped by level, so that each
            // one is tested only against rooms on its own level.
            var imports = importCol.OfClass(typeof(ImportInstance)).ToElements();
            var importsSortedByRoom = new Dictionary<ElementId, List<Element>>();
            try
            {
                if (imports.Count > 0)
                {
                    var importsByLevel = new Dictionary<ElementId, List<ImportInstance>>();

                    foreach (var import in imports)
                    {
                        var importInstance = import as ImportInstance;
                        // Keeps only instances that are neither linked nor external file
                        // references; linked CAD is never attached to a room.
                        if (importInstance != null && importInstance.IsLinked == false && importInstance.IsExternalFileReference() == false)
                        {
                            var levelId = import.LevelId;
                            if (importsByLevel.ContainsKey(levelId) == false)
                            {
                                importsByLevel.Add(levelId, new List<ImportInstance>());
                            }
                            importsByLevel[levelId].Add(importInstance);
                        }
                    }

                    // For each level group, each import's transform origin is tested against the
                    // model bounding box of every room on that level, and every box that holds the
                    // origin records the import under that room's Id. Overlapping boxes can
                    // therefore place one import in several rooms.
                    foreach (var importLevelPair in importsByLevel)
                    {
                        var levelId = importLevelPair.Key;
                        int numFound = 0;
                        // numFound counts box matches across the whole level group. When it equals
                        // the number of imports on the level, the room scan for the current import
                        // ends. Example: with two imports on a level, the first matches room A
                        // (numFound 1) and keeps scanning; the second matches room B (numFound 2),
                        // and its scan stops there.
                        int imports2Find = importLevelPair.Value.Count;

                        foreach (var importInstance in importLevelPair.Value)
                        {
                            var importOrigin = importInstance.GetTotalTransform().Origin;
                            foreach (var room in rooms.Where(r => r.LevelId == levelId))
                            {
                                // Passing null to get_BoundingBox asks for the model bounding box
                                // rather than one tied to a view.
                                if (ViewUtils.IsPointInside(importOrigin, room.get_BoundingBox(null)))
                                {
                                    var roomId = room.Id;
                                    if (importsSortedByRoom.ContainsKey(roomId) == false)
                                    {
                                        importsSortedByRoom.Add(roomId, new List<Element>());
                                    }
                                    importsSortedByRoom[roomId].Add(importInstance);
                                    numFound++;
                                    if (numFound == imports2Find)
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure anywhere in import grouping is logged when a logger is set and does
                // not stop the method. Rooms then get whatever imports were sorted before the
                // exception.
                AssocHandling.AssocHandler.Logger?.LogException(e);
            }

            var allFamilyInstancesNotDemolished = allFamilyInstances.Where(fi => fi.GetPhaseStatus(phase.Id) == ElementOnPhaseStatus.New || fi.GetPhaseStatus(phase.Id) == ElementOnPhaseStatus.Existing).ToList();
            int totalNumRooms = rooms.Count;
            totalPercentage = 0.0;
            // rooms.Count is at least 1 here because of the early return, so each room's share is
            // finite. With 5 rooms, each adds 0.2.
            double roomPerc = 1.0 / totalNumRooms;
            // Holds UniqueIds already assigned to an earlier room. Each check is a linear
            // List.Contains, so the work grows with the number of instances collected so far.
            var addedFamilies = new List<string>();
            foreach (var room in rooms)
            {
                if (progressPresenter != null && localization != null)
                {
                    string message = localization.Localize("Retrieving_components_from");
                    progressPresenter.ProgressMessage = $"{message}:{room.Name}.";
                }
                var familyInstanceInfoList = new List<IElementInfo>();
                // Rooms are keyed by UniqueId, and every input room gets an entry. A room listed
                // twice makes Dictionary.Add throw, and that exception is not caught here.
                familyInstancesRoomDict.Add(room.UniqueId, familyInstanceInfoList);

                if (phase != null)
                {
                    // Candidates must be FamilyInstances tied to this room in the chosen phase and
                    // must have a category that is not in categoriesToExclude. That list is read
                    // for every candidate that reaches the test, so it must not be null when a
                    // phase was found.
                    var familyInstanceInfo = allFamilyInstancesNotDemolished.Where(fi => fi is FamilyInstance
                                                       && IsFamilyInstanceAssociatedWithRoom(fi as FamilyInstance, phase, room)
                                                       && fi.Category != null
                                                       && (!categoriesToExclude.Contains(fi.Category.Id))).Select(
                                                       fi =>
                                                       {
                                                           // The element is fetched again by UniqueId string so
                                                           // that the record is built from the document's own
                                                           // object for that id.
                                                           var element = document.GetElement(fi.UniqueId);
                                                           var category = element.Category;
                                                           IElementInfo ie = null;
                                                           string family = string.Empty;
                                                           string fromRoomId = string.Empty;
                                                           string toRoomId = string.Empty;
                                                           if (element is FamilyInstance)
                                                           {
                                                               var familyInstance = element as FamilyInstance;
                                                               // For a FamilyInstance, the family name comes from
                                                               // its type's FamilyName, and the FromRoom and ToRoom
                                                               // UniqueIds are filled in only when those rooms
                                                               // exist; otherwise they stay empty strings.
                                                               family = familyInstance.Symbol.FamilyName;
                                                               if (familyInstance.FromRoom != null)
                                                               {
                                                                   fromRoomId = familyInstance.FromRoom.UniqueId;
                                                               }
                                                               if (familyInstance.ToRoom != null)
                                                               {
                                                                   toRoomId = familyInstance.ToRoom.UniqueId;
                                                               }
                                                           }
                                                           // When no family name was found, the name of the
                                                           // element's type is used instead, as long as the
                                                           // element has a valid type id.
                                                           if (element.GetTypeId() != ElementId.InvalidElementId && string.IsNullOrWhiteSpace(family))
                                                           {
                                                               family = element.Document.GetElement(element.GetTypeId()).Name;
                                                           }
                                                           if (category != null)
                                                           {
                                                               // The constructor takes toRoom before fromRoom, and
                                                               // the arguments are passed in that order here.
                                                               ie = new IElementInfoImplementer(element.Name, family, element.UniqueId, element.Category.Id.IntegerValue, element.Category.Name, toRoomId, fromRoomId);
                                                           }
                                                           else
                                                           {
                                                               ie = new IElementInfoImplementer(element.Name, family, element.UniqueId, toRoomId, fromRoomId);
                                                           }
                                                           return ie;
                                                       }).ToList();
                    // Drops instances already listed under an earlier room. A door between rooms A
                    // and B, given in that order, ends up only under A.
                    familyInstanceInfoList.AddRange(familyInstanceInfo.Where(ie => !addedFamilies.Contains(ie.UniqueId)));
                    // At this point the room's list holds only family-instance records, because
                    // imports are added below. Imports are therefore never marked as added and can
                    // repeat across rooms.
                    addedFamilies.AddRange(familyInstanceInfoList.Select(ie => ie.UniqueId));

                    try
                    {
                        if (importsSortedByRoom.ContainsKey(room.Id))
                        {
                            // Import records take their type name from ELEM_TYPE_PARAM as
                            // displayed text and fall back to the type element's name. From and To
                            // rooms stay empty.
                            familyInstanceInfoList.AddRange(importsSortedByRoom[room.Id].Select(import => 
                            {
                                var category = import.Category;
                                IElementInfo ie = null;
                                string family = string.Empty;
                                var famTypeParam = import.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM);
                                if (famTypeParam != null)
                                {
                                    var famTypeName = famTypeParam.AsValueString();
                                    family = famTypeName;
                                }
                                if (import.GetTypeId() != ElementId.InvalidElementId && string.IsNullOrWhiteSpace(family))
                                {
                                    family = import.Document.GetElement(import.GetTypeId()).Name;
                                }
                                if (category != null)
                                {
                                    ie = new IElementInfoImplementer(import.Name, family, import.UniqueId, import.Category.Id.IntegerValue, import.Category.Name, string.Empty, string.Empty);
                                }
                                else
                                {
                                    ie = new IElementInfoImplementer(import.Name, family, import.UniqueId, string.Empty, string.Empty);
                                }
                                return ie;
                                                  //From/To room is an empty string for a import instance.
                            })); 
                        }                
                    }
                    catch (Exception e)
                    {
                        // An error while building import records is logged, and the room keeps the
                        // family-instance records already added.
                        AssocHandling.AssocHandler.Logger?.LogException(e);
                    }
                }


                // Progress moves once per room after its records are built, even when no phase was
                // found and the room's list stayed empty.
                if (progressPresenter != null)
                {
                    if (localization != null)
                    {
                        string message = localization.Localize("Retrieving_components_from");
                        progressPresenter.ProgressMessage = $"{message}:{room.Name}.";
                    }
                    totalPercentage += roomPerc;
                    progressPresenter.ProgressValue = totalPercentage;
                }
            }



            return familyInstancesRoomDict;
        }

        /// <summary>
        /// Immutable IElementInfo value whose properties have private setters, so its fields can
        /// only be set through its two constructors.
        /// </summary>
        public class IElementInfoImplementer : IElementInfo
        {
            public string Name {get;private set;}
            public string ElementTypeName {get;private set;}
            public string UniqueId
            {
                get;
                private set;
            }

            public int CategoryId
            {
                get;
                private set;
            }

            public string CategoryName
            {
                get;
                private set;
            }

            public string ToRoom
            {
                get;
                private set;
            }

            public string FromRoom
            {
                get;
                private set;
            }

            /// <summary>
            /// Fills every property. The parameter order puts toRoom before fromRoom, which callers
            /// must follow because both are plain strings and the compiler cannot catch a swap.
            /// </summary>
            public IElementInfoImplementer( string name, string elementTypeName, string uniqueId, int categoryId, string categoryName, string toRoom, string fromRoom )
            {
                FromRoom = fromRoom;
                ToRoom = toRoom;
                CategoryName = categoryName;
                CategoryId = categoryId;
                UniqueId = uniqueId;
                Name = name;
                ElementTypeName = elementTypeName;
            }

            /// <summary>
            /// Used when the element has no category. CategoryId keeps its default of 0 and
            /// CategoryName its default of null.
            /// </summary>
            public IElementInfoImplementer( string name, string elementTypeName, string uniqueId, string toRoom, string fromRoom)
            {
                UniqueId = uniqueId;
                Name = name;
                ElementTypeName = elementTypeName;
                FromRoom = fromRoom;
                ToRoom = toRoom;
            }
        }

        /// <summary>
        /// Accepts an instance if its room in the given phase is the room, or if its ToRoom or
        /// FromRoom property is that room. Rooms are compared by Id, not by object reference.
        /// ToRoom and FromRoom are read without the phase argument, so for those two tests the
        /// given phase plays no part.
        /// </summary>
        public static bool IsFamilyInstanceAssociatedWithRoom( FamilyInstance familyInstance, Phase phase, Room room)
        {
            if ((familyInstance.get_Room(phase) != null && familyInstance.get_Room(phase).Id == room.Id) ||
                ((familyInstance.ToRoom != null  && familyInstance.ToRoom.Id == room.Id) ||
                (familyInstance.FromRoom != null && familyInstance.FromRoom.Id == room.Id)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads each room's windows from the room overload of GetAdjacentWindows and turns every
        /// window id into an IElementInfo, keyed by room UniqueId. Rooms without windows get no key
        /// at all, unlike GetFamilyInstancesContainedInRooms. Keys coming from Room objects with
        /// the same UniqueId merge into one list.
        /// </summary>
        public static Dictionary<string, List<IElementInfo>> GetWindowsForRooms( Document document, List<Room> rooms )
        {
            Dictionary<string, List<IElementInfo>> smallRoomIdWindowIdMap = new Dictionary<string, List<IElementInfo>>();
            var roomWindows = GetAdjacentWindows(document, rooms);
            foreach (var roomWindow in roomWindows)
            {
                var roomUniqueId = roomWindow.Key.UniqueId;
                foreach (var windowId in roomWindow.Value)
                {
                    // Despite its name, this variable holds the window element itself, and familyA
                    // holds the family name derived from it.
                    var family = document.GetElement(windowId);
                    var category = family.Category;
                    IElementInfo ie = null;
                    string familyA = string.Empty;
                    string fromRoomId = string.Empty;
                    string toRoomId = string.Empty;
                    if (family is FamilyInstance)
                    {
                        var fi = family as FamilyInstance;
                        familyA = fi.Symbol.FamilyName;
                        if (fi.FromRoom != null)
                        {
                            fromRoomId = fi.FromRoom.UniqueId;
                        }
                        if (fi.ToRoom != null)
                        {
                            toRoomId = fi.ToRoom.UniqueId;
                        }
                    }
                    // The type name is used only when the element is not a FamilyInstance, or when
                    // its FamilyName came back empty or blank.
                    if (family.GetTypeId() != ElementId.InvalidElementId && string.IsNullOrWhiteSpace(familyA))
                    {
                        familyA = family.Document.GetElement(family.GetTypeId()).Name;
                    }
                    if (category != null)
                    {
                        ie = new IElementInfoImplementer(family.Name, familyA, family.UniqueId, family.Category.Id.IntegerValue, family.Category.Name, toRoomId, fromRoomId);
                    }
                    else
                    {
                        ie = new IElementInfoImplementer(family.Name, familyA, family.UniqueId, toRoomId, fromRoomId);
                    }

                    if (smallRoomIdWindowIdMap.ContainsKey(roomUniqueId) == false)
                    {
                        smallRoomIdWindowIdMap.Add(roomUniqueId, new List<IElementInfo>());
                    }

                    smallRoomIdWindowIdMap[roomUniqueId].Add(ie);

                }
            }
            return smallRoomIdWindowIdMap;
        }

        /// <summary>
        /// Returns the ids of family instances whose room in the room's own phase is this room; the
        /// ToRoom and FromRoom properties are not consulted. It returns null, not an empty
        /// sequence, when the phase parameter is missing, the phase cannot be resolved or nothing
        /// matches. The returned sequence is deferred, so every enumeration reruns the room test.
        /// </summary>
        public static IEnumerable<ElementId> GetFamilyInstancesContainedInRoom( Document document, Room room)
        {
            IEnumerable<ElementId> familyInstanceList = null;
            var phaseParam = room.get_Parameter(BuiltInParameter.ROOM_PHASE);
            if (phaseParam != null)
            {
                var phaseId = phaseParam.AsElementId();
                var ele = document.GetElement(phaseId);
                var phase = ele as Phase;
                if (phase != null)
                {
                    var collector = new FilteredElementCollector(document);
                    var familyInstances = collector.OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(fi => fi.get_Room(phase) != null && fi.get_Room(phase).Id == room.Id);
                    // Count() enumerates the whole query once just to decide whether anything
                    // matched.
                    if (familyInstances != null && familyInstances.Count() > 0)
                    {
                        familyInstanceList = familyInstances.Select(fi => fi.Id);
                    }

                }
            }
            return familyInstanceList;
        }

        /// <summary>
        /// Gathers every element in the Windows category, both types and placed instances. Only
        /// FamilySymbols are used, to look up their instances, and an instance is kept when its
        /// host id is in adjacentWalls. The list only checks host ids, so any host id can be
        /// passed, wall or not. The Contains check keeps each window id once.
        /// </summary>
        public static IEnumerable<ElementId> GetAdjacentWindows(Document document, List<ElementId> adjacentWalls)
        {
            var windowIdList = new List<ElementId>();
            var filter = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
            var collector = new FilteredElementCollector(document);
            var families = collector.WherePasses(filter).ToElements();
            foreach (var fam in families)
            {
                var famSym = fam as FamilySymbol;
                if (famSym != null)
                {
                    var famFilter = new FamilyInstanceFilter(document, famSym.Id);
                    var secondCollector = new FilteredElementCollector(document);
                    var familyInstances = secondCollector.WherePasses(famFilter).ToElements();
                    foreach (var familyInstance in familyInstances)
                    {
                        // Instances returned by a FamilyInstanceFilter are FamilyInstances, so
                        // this cast does not yield null for them.
                        var windowObj = familyInstance as FamilyInstance;
                        if (windowObj.Host != null && windowObj.Host.Id != ElementId.InvalidElementId)
                        {
                            if ( adjacentWalls.Contains(windowObj.Host.Id)  )
                            { 
                                if (windowIdList.Contains(familyInstance.Id) == false)
                                {
                                    windowIdList.Add(familyInstance.Id);
                                }
                            }
                        }
                    }
                }
            }
            return windowIdList;
        }

        /// <summary>
        /// Maps rooms to the windows that face them. For each hosted window instance, the
        /// document's phases are walked in order until the first phase where the window is not
        /// demolished and has some room. On that phase the room is taken from FromRoom first, then
        /// ToRoom, then Room. The window is recorded under that room only if the room's Id matches
        /// an input room, and the phase walk then stops whether or not it matched.
        /// </summary>
        public static Dictionary<Room, List<ElementId>> GetAdjacentWindows( Document document, List<Room> rooms)
        {
            var roomWindowDict = new Dictionary<Room, List<ElementId>>();
            var filter = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
            var collector = new FilteredElementCollector(document);
            var families = collector.WherePasses(filter).ToElements();
            // document.Phases lists phases in project order, so earlier phases get the first
            // chance to decide the window's room.
            PhaseArray phases = document.Phases;
            foreach (var fam in families)
            {
                var famSym = fam as FamilySymbol;
                if (famSym != null)
                {
                    var famFilter = new FamilyInstanceFilter(document, famSym.Id);
                    var secondCollector = new FilteredElementCollector(document);
                    var familyInstances = secondCollector.WherePasses(famFilter).ToElements();
                    foreach (var familyInstance in familyInstances)
                    {
                        var windowObj = familyInstance as FamilyInstance;
                        if (windowObj.Host != null && windowObj.Host.Id != ElementId.InvalidElementId)
                        {
                            foreach (Phase phase in phases)
                            {
                                ElementOnPhaseStatus status = familyInstance.GetPhaseStatus(phase.Id);
                                try
                                {
                                    if (status != ElementOnPhaseStatus.Demolished)
                                    {
                                        if (windowObj.get_ToRoom(phase) != null || windowObj.get_FromRoom(phase) != null || windowObj.get_Room(phase) != null)
                                        {
                                            // Example: in the first phase where a window exists,
                                            // FromRoom is null and ToRoom is room R2, so it is
                                            // filed under R2 even if its Room value points
                                            // elsewhere.
                                            Room room = null;
                                            if (windowObj.get_FromRoom(phase) != null)
                                            {
                                                room = windowObj.get_FromRoom(phase);
                                            }
                                            else if (windowObj.get_ToRoom(phase) != null)
                                            {
                                                room = windowObj.get_ToRoom(phase);
                                            }
                                            else
                                            {
                                                room = windowObj.get_Room(phase);
                                            }

                                            // Dictionary keys are the Room objects returned by the
                                            // window queries, not the objects in the input list;
                                            // only the Id comparison ties them to the input.
                                            if (rooms.Any(r => r.Id == room.Id))
                                            {
                                                if (roomWindowDict.ContainsKey(room) == false)
                                                {
                                                    roomWindowDict.Add(room, new List<ElementId>());
                                                }
                                                roomWindowDict[room].Add(windowObj.Id);
                                            }

                                            // The break sits inside the check for any room, so
                                            // phases where the window has no room are skipped and
                                            // the search moves on to the next one.
                                            break;
                                        }
                                    }
                                }
                                catch ( Exception e )
                                {
                                    
                                }
                                


                            }
                        }
                    }
                }
            }
            return roomWindowDict;
        }

        /// <summary>
        /// Attaches component-built stairs to rooms. Each stair gets a low point (location point,
        /// start of its location curve, or bounding box minimum) and a high point (bounding box
        /// maximum). It is filed under the first room, in input order, whose level is the stair's
        /// base or top level and that contains either point. Only stairs with a "Base Level"
        /// parameter are considered, and idsAdded keeps each stair in at most one room.
        /// </summary>
        public static Dictionary<string, List<IElementInfo>> GetAdjacentStairs(Document document, List<Room> rooms)
        {
            var levelName = "Base Level";
            var topLevelName = "Top Level";

            Dictionary<string, List<IElementInfo>> stairIdList = new Dictionary<string, List<IElementInfo>>();
            var filter = new ElementCategoryFilter(BuiltInCategory.OST_Stairs);
            var collector = new FilteredElementCollector(document);
            // WhereElementIsNotElementType drops stair types, and the IsByComponent test keeps
            // only stairs built from components, so the Stairs cast below applies to them.
            var families = collector.WhereElementIsNotElementType().WherePasses(filter).ToElements().Where(e => Stairs.IsByComponent(document, e.Id));
            var idsAdded = new List<string>();
            foreach (var fam in families)
            {
                var comp = fam as Stairs;
                if (comp != null && comp.ParametersMap.Contains(levelName))
                {
                    XYZ loc = null;
                    if (comp.Location is LocationPoint)
                    {
                        var locPoint = comp.Location as LocationPoint;
                        loc = locPoint.Point;
                               
                    }
                    else if ( comp.Location is LocationCurve)
                    {
                        var locCurve = comp.Location as LocationCurve;
                        loc = locCurve.Curve.GetEndPoint(0);
                    }

                    if (loc == null)
                    {
                        loc = comp.get_BoundingBox(null).Min;
                    }
                    XYZ locBB = comp.get_BoundingBox(null).Max;

                    ElementId baseLevel = comp.ParametersMap[levelName].AsElementId();
                    ElementId topLevel = comp.ParametersMap[topLevelName].AsElementId();

                    foreach (var room in rooms.Where(r=> r.Level.Id == baseLevel ||r.Level.Id == topLevel))
                    {
                        // Each point is also tried slightly above (low point) or below (high
                        // point) by 0.01 internal units, so a point lying exactly on a floor or
                        // ceiling plane can still count as inside the room.
                        var inRoomPoint = room.IsPointInRoom(loc) || room.IsPointInRoom(new XYZ(loc.X, loc.Y, loc.Z + 0.01));
                        var inRoomPointMax = room.IsPointInRoom(locBB) || room.IsPointInRoom(new XYZ(locBB.X, locBB.Y, locBB.Z - 0.01));
                        if (idsAdded.Contains(comp.UniqueId) == false)
                        {
                            
                            if (inRoomPoint || inRoomPointMax)
                            {
                                var roomUniqueId = room.UniqueId;
                                string toRoomId = string.Empty;
                                string fromRoomId = string.Empty;
                                // toRoomId is set when the low point is inside the room and
                                // fromRoomId when the high point is. A stair with both points in
                                // one room gets that room for both.
                                if (inRoomPoint)
                                {
                                    toRoomId = room.UniqueId;
                                }
                                if (inRoomPointMax)
                                {
                                    fromRoomId = room.UniqueId;
                                }
                                var category = fam.Category;
                                IElementInfo ie = null;
                                string family = string.Empty;
                                // family is always empty at this check, so the type name is used
                                // whenever the stair has a valid type id.
                                if (fam.GetTypeId() != ElementId.InvalidElementId && string.IsNullOrWhiteSpace(family))
                                {
                                    family = fam.Document.GetElement(fam.GetTypeId()).Name;
                                }
                                if (category != null)
                                {
                                    // These calls pass fromRoomId into the constructor's toRoom
                                    // slot and toRoomId into its fromRoom slot. As a result, the
                                    // record's ToRoom holds the room found at the high point, and
                                    // its FromRoom holds the room found at the low point.
                                    ie = new IElementInfoImplementer(fam.Name, family, fam.UniqueId, fam.Category.Id.IntegerValue, fam.Category.Name, fromRoomId, toRoomId);
                                }
                                else
                                {
                                    ie = new IElementInfoImplementer(fam.Name, family, fam.UniqueId, fromRoomId, toRoomId);
                                }
                                if (stairIdList.ContainsKey(roomUniqueId) == false)
                                {
                                    stairIdList.Add(roomUniqueId, new List<IElementInfo>());
                                }
                                stairIdList[roomUniqueId].Add(ie);
                                idsAdded.Add(comp.UniqueId);
                            }

                        }
                    }
                }
            }

            return stairIdList;
        }

        /// <summary>
        /// Runs GetAdjacentBoundaries over all given elements, then walks each element's curtain
        /// walls. Each wall is claimed by the first element in input order that lists it, and it
        /// must be a Wall with a CurtainGrid. Depending on the three flags, the wall itself, its
        /// panels and its mullions are added as IElementInfo records. Panels and mullions are
        /// deduplicated across all rooms.
        /// </summary>
        public static Dictionary<string,List<IElementInfo>> GetAdjacentCurtains(Document document, List<SpatialElement> rooms, bool retrieveCurtainWalls, 
                                                                                         bool retrieveCurtainMullions, bool retrieveCurtainPanels)
        {
            Dictionary<string, List<IElementInfo>> curtainIdList = new Dictionary<string, List<IElementInfo>>();
            var elementBoundaryInfo = GetAdjacentBoundaries(document, rooms);
            var curtainsAddedList = new List<ElementId>();
            var panelsAddedList = new List<ElementId>();
            var mullionsAddedList = new List<ElementId>();
            foreach (var spatialElementId in rooms.Select(r => r.UniqueId))
            {
                // Each element has a key in the map because GetAdjacentBoundaries adds it before
                // running the geometry calculation that can fail. Failed elements show up with
                // empty lists instead of missing keys.
                var curtainWallIds = elementBoundaryInfo.SpatialElementAdjacentsBoundaryInfoMap[spatialElementId].AdjacentCurtainWalls;
                foreach (var cwId in curtainWallIds)
                {
                    if (curtainsAddedList.Contains(cwId) == false)
                    {
                        curtainsAddedList.Add(cwId);
                        var curtain = document.GetElement(cwId);
                        var wall = curtain as Wall;
                        if (wall != null && wall.CurtainGrid != null)
                        {
                            var elementInfo = GetElementInfo(curtain);
                            // The key is created as soon as a curtain wall is claimed, so an
                            // element can end up with an empty list when all three flags are
                            // false.
                            if (curtainIdList.ContainsKey(spatialElementId) == false)
                            {
                                curtainIdList.Add(spatialElementId, new List<IElementInfo>());
                            }
                            if (retrieveCurtainWalls)
                            {
                                curtainIdList[spatialElementId].Add(elementInfo);
                            }
                            if (retrieveCurtainPanels)
                            {
                                // GetPanelIds and GetMullionIds come from the wall's curtain grid.
                                // The same panel or mullion id met again through another wall is
                                // skipped by the added-lists.
                                foreach (var panelId in wall.CurtainGrid.GetPanelIds())
                                {
                                    if (panelsAddedList.Contains(panelId) == false)
                                    {
                                        panelsAddedList.Add(panelId);
                                        var panel = document.GetElement(panelId);
                                        elementInfo = GetElementInfo(panel);
                                        curtainIdList[spatialElementId].Add(elementInfo);
                                    }
                                }
                            }
                            if (retrieveCurtainMullions)
                            {
                                foreach (var mullionId in wall.CurtainGrid.GetMullionIds())
                                {
                                    if (mullionsAddedList.Contains(mullionId) == false)
                                    {
                                        mullionsAddedList.Add(mullionId);
                                        var mullion = document.GetElement(mullionId);
                                        elementInfo = GetElementInfo(mullion);
                                        curtainIdList[spatialElementId].Add(elementInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return curtainIdList;
        }

        /// <summary>
        /// Builds an IElementInfo for any element. The type name serves as the family name when the
        /// element has a valid type id, and the from and to rooms stay empty. The record uses the
        /// category overload only when the element has a category.
        /// </summary>
        public static IElementInfo GetElementInfo( Element element )
        {
            var category = element.Category;
            IElementInfo ie = null;
            string family = string.Empty;
            string fromRoomId = string.Empty;
            string toRoomId = string.Empty;
            // family is always empty here, so the only real condition is a valid type id.
            if (element.GetTypeId() != ElementId.InvalidElementId && string.IsNullOrWhiteSpace(family))
            {
                family = element.Document.GetElement(element.GetTypeId()).Name;
            }
            if (category != null)
            {
                ie = new IElementInfoImplementer(element.Name, family, element.UniqueId, element.Category.Id.IntegerValue, element.Category.Name, fromRoomId, toRoomId);
            }
            else
            {
                ie = new IElementInfoImplementer(element.Name, family, element.UniqueId, fromRoomId, toRoomId);
            }
            return ie;
        }
        
        /// <summary>
        /// For each spatial element, computes its boundary geometry and sorts every bounding
        /// subface by the category of the element that causes it. Subfaces with no host are kept as
        /// unknown side, top or bottom faces; the others become roofs, columns, walls, ceilings or
        /// floors. Walls also pull in their end-joined walls, their curtain status and their window
        /// inserts. Afterwards, unknown side faces are probed against the joined walls, and when no
        /// floor bounded the element, floors are found by a short downward extrusion. Each
        /// element's failure is logged and does not stop the others.
        /// </summary>
        public static SpatialElementsBoundaryAdjacency GetAdjacentBoundaries(Autodesk.Revit.DB.Document document, List<SpatialElement> spatialElements)
        {
            var spatialElementsBoundaryAdjacency = new SpatialElementsBoundaryAdjacency();
            Dictionary<string, SpatialElementAdjacentsBoundaryInfo> spatialElementAdjacentsBoundaryInfoMap = new Dictionary<string, SpatialElementAdjacentsBoundaryInfo>();
            spatialElementsBoundaryAdjacency.SpatialElementAdjacentsBoundaryInfoMap = spatialElementAdjacentsBoundaryInfoMap;
            // Roofs are matched by the Roofs category or a second category given by its id.
            // Because roofs are tested first in the else-if chain, an element passing this filter
            // is never treated as a wall, column, ceiling or floor.
            LogicalOrFilter categoryFilterRoofs = new LogicalOrFilter(new ElementCategoryFilter(BuiltInCategory.OST_Roofs), new ElementCategoryFilter(new ElementId(-2001393)));
            ElementCategoryFilter categoryFilterCeilings = new ElementCategoryFilter(BuiltInCategory.OST_Ceilings);
            ElementCategoryFilter categoryFilterFloors = new ElementCategoryFilter(BuiltInCategory.OST_Floors);
            ElementCategoryFilter categoryFilterWalls = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
            ElementCategoryFilter categoryFilterColumns = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);

            ElementCategoryFilter categoryFilterWindows = new ElementCategoryFilter(BuiltInCategory.OST_Windows);

            SpatialElementBoundaryOptions option = new SpatialElementBoundaryOptions();
            // Storing free boundary faces makes the calculator report faces that no element
            // bounds. Those are the InvalidElementId subfaces handled below.
            option.StoreFreeBoundaryFaces = true;
            SpatialElementGeometryCalculator calculator = new SpatialElementGeometryCalculator(document, option);

            
            foreach (var se in spatialElements)
            {
                // References are not computed because the geometry is only used for intersection
                // probes.
                var optionSolid = new Options();
                optionSolid.ComputeReferences = false;
                try
                {
                    // The info object is registered in both containers before the geometry work,
                    // so a later exception leaves it partly filled but still present. A duplicate
                    // UniqueId makes the map's Add throw, which the outer catch logs.
                    SpatialElementAdjacentsBoundaryInfo spatialElementAdjacentsBoundaryInfo = new SpatialElementAdjacentsBoundaryInfo(se);
                    spatialElementsBoundaryAdjacency.AddSpatialElementAdjacentsBoundaryInfo(spatialElementAdjacentsBoundaryInfo);

                    spatialElementAdjacentsBoundaryInfoMap.Add(se.UniqueId, spatialElementAdjacentsBoundaryInfo);

                    SpatialElementGeometryResults results = calculator.CalculateSpatialElementGeometry(se);
                    // Collects walls found only through end joins. Only these walls are probed
                    // later for unknown side faces.
                    var adjacentWalls = new List<Wall>();
                    
                    // Links each unknown side face's BoundaryFaceInfo back to its actual Face, so
                    // that the probing step below can evaluate the face's geometry.
                    Dictionary<BoundaryFaceInfo, Face> adjSideFaceDict = new Dictionary<BoundaryFaceInfo, Face>();

                    foreach (Face face in results.GetGeometry().Faces)
                    {
                        IList<SpatialElementBoundarySubface> subfaceList = results.GetBoundaryFaceInfo(face);
                        foreach (SpatialElementBoundarySubface subface in subfaceList)
                        {
                            LinkElementId linkElementId = subface.SpatialBoundaryElement;
                            ElementId hostElemId = linkElementId.HostElementId;
                           
                            // A subface without a host element is sorted only by its orientation.
                            // Side faces are the only ones also stored for later probing.
                            if ( hostElemId == ElementId.InvalidElementId )
                            {
                                if (subface.SubfaceType == SubfaceType.Side)
                                {
                                    var boundFaceInfo = subface.GetSubface().GetBoundaryFaceInfo();
                                    spatialElementAdjacentsBoundaryInfo.AdjacentUknownSideFaces.Add(boundFaceInfo);
                                    adjSideFaceDict.Add(boundFaceInfo, subface.GetSubface());
                                }
                               
                                if (subface.SubfaceType == SubfaceType.Top)
                                {
                                    var boundFaceInfo = subface.GetSubface().GetBoundaryFaceInfo();
                                    spatialElementAdjacentsBoundaryInfo.AdjacentUknownTopFaces.Add(boundFaceInfo);
                                }
                                if ( subface.SubfaceType == SubfaceType.Bottom)
                                {
                                    var boundFaceInfo = subface.GetSubface().GetBoundaryFaceInfo();
                                    spatialElementAdjacentsBoundaryInfo.AdjacentUknownBottomFaces.Add(boundFaceInfo);
                                }
                            }
                            else if (categoryFilterRoofs.PassesFilter(document, hostElemId))
                            {
                                spatialElementAdjacentsBoundaryInfo.AdjacentRoofs.Add(hostElemId);
                                if ( !spatialElementAdjacentsBoundaryInfo.AdjacentRoofFaces.ContainsKey(hostElemId))
                                {
                                    spatialElementAdjacentsBoundaryInfo.AdjacentRoofFaces.Add(hostElemId, new List<BoundaryFaceInfo>());
                                }
                                var boundFaceInfo = subface.GetSubface().GetBoundaryFaceInfo();
                                spatialElementAdjacentsBoundaryInfo.AdjacentRoofFaces[hostElemId].Add(boundFaceInfo);
                            }
                            else if (categoryFilterColumns.PassesFilter(document, hostElemId))
                            {
                                // Columns are recorded once per element, and the continue skips
                                // the rest of this subface's handling for a column already seen.
                                if (spatialElementAdjacentsBoundaryInfo.AdjacentColumns.Contains(hostElemId))
                                    continue;
                                spatialElementAdjacentsBoundaryInfo.AdjacentColumns.Add(hostElemId);
                            }
                            else if (categoryFilterWalls.PassesFilter(document, hostElemId))
                            {
                                spatialElementAdjacentsBoundaryInfo.AdjacentWalls.Add(hostElemId);
                                if (!spatialElementAdjacentsBoundaryInfo.AdjacentWallFaces.ContainsKey(hostElemId))
                                {
                                    spatialElementAdjacentsBoundaryInfo.AdjacentWallFaces.Add(hostElemId, new List<BoundaryFaceInfo>());
                                }
                                var boundFaceInfo = subface.GetSubface().GetBoundaryFaceInfo();
                                spatialElementAdjacentsBoundaryInfo.AdjacentWallFaces[hostElemId].Add(boundFaceInfo);

                                // A wall id whose element is not a Wall still keeps its face entry
                                // but skips join, curtain and insert handling.
                                var wall = document.GetElement(hostElemId) as Wall;
                                if (wall == null)
                                    continue;
                                var loc = wall.Location as LocationCurve;
                                if (loc != null)
                                {
                                    // get_ElementsAtJoin(0) and (1) give the elements joined at
                                    // the wall's start and end. Only walls not already recorded
                                    // are added, so a wall met earlier as a direct boundary is not
                                    // probed again.
                                    var adjcol1 = loc.get_ElementsAtJoin(0);
                                    var adjcol2 = loc.get_ElementsAtJoin(1);
                                    foreach (Element adjEle in adjcol1)
                                    {
                                        if (adjEle is Wall && !spatialElementAdjacentsBoundaryInfo.AdjacentWalls.Contains(adjEle.Id))
                                        {
                                            spatialElementAdjacentsBoundaryInfo.AdjacentWalls.Add(adjEle.Id);
                                            adjacentWalls.Add(adjEle as Wall);
                                        }
                                    }

                                    foreach (Element adjEle in adjcol2)
                                    {
                                        if (adjEle is Wall  && !spatialElementAdjacentsBoundaryInfo.AdjacentWalls.Contains(adjEle.Id))
                                        {
                                            spatialElementAdjacentsBoundaryInfo.AdjacentWalls.Add(adjEle.Id);
                                            adjacentWalls.Add(adjEle as Wall);
                                        }
                                    }
                                }

                                // A non-null CurtainGrid marks the wall as a curtain wall, and
                                // GetAdjacentCurtains reads that list.
                                if (wall.CurtainGrid != null)
                                {
                                    spatialElementAdjacentsBoundaryInfo.AdjacentCurtainWalls.Add(hostElemId);
                                }

                                // Only inserts that pass the Windows category filter are recorded,
                                // so doors and openings in the wall are ignored here.
                                var inserts = wall.FindInserts(true, false, false, false);
                                foreach (var id in inserts)
                                {
                                    if (categoryFilterWindows.PassesFilter(document.GetElement(id)))
                                    {
                                        spatialElementAdjacentsBoundaryInfo.AdjacentWindows.Add(id);
                                    }
                                }
                            }

                            else if (categoryFilterCeilings.PassesFilter(document, hostElemId))
                            {
                                spatialElementAdjacentsBoundaryInfo.AdjacentCeilings.Add(hostElemId);
                                if (!spatialElementAdjacentsBoundaryInfo.AdjacentCeilingFaces.ContainsKey(hostElemId))
                                {
                                    spatialElementAdjacentsBoundaryInfo.AdjacentCeilingFaces.Add(hostElemId, new List<BoundaryFaceInfo>());
                                }
                                // Ceilings and floors store the room's own face from
                                // GetSpatialElementFace, while walls and roofs store the subface
                                // from GetSubface.
                                var boundFaceInfo = subface.GetSpatialElementFace().GetBoundaryFaceInfo();
                                spatialElementAdjacentsBoundaryInfo.AdjacentCeilingFaces[hostElemId].Add(boundFaceInfo);
                            }
                            else if (categoryFilterFloors.PassesFilter(document, hostElemId))
                            {
                                spatialElementAdjacentsBoundaryInfo.AdjacentFloors.Add(hostElemId);
                                if (!spatialElementAdjacentsBoundaryInfo.AdjacentFloorFaces.ContainsKey(hostElemId))
                                {
                                    spatialElementAdjacentsBoundaryInfo.AdjacentFloorFaces.Add(hostElemId, new List<BoundaryFaceInfo>());
                                }
                                var boundFaceInfo = subface.GetSpatialElementFace().GetBoundaryFaceInfo();
                                spatialElementAdjacentsBoundaryInfo.AdjacentFloorFaces[hostElemId].Add(boundFaceInfo);
                            }
                        }
                    }

                    // Matches each unknown side face to a joined wall. A short line is built
                    // through the middle of the face's UV box along its normal, from 0.08 behind
                    // the face to 0.08 in front. If it touches any face of the wall's solids, the
                    // face is filed under that wall. Example: a UV box from (0,0) to (4,3) is
                    // sampled at (2,1.5).
                    if (spatialElementAdjacentsBoundaryInfo.AdjacentUknownSideFaces.Any() )
                    {
                        try
                        {
                            var removedFaces = new List<BoundaryFaceInfo>();
                            foreach (var boundFaceInfo in spatialElementAdjacentsBoundaryInfo.AdjacentUknownSideFaces)
                            {
                                foreach (var adjacentWall in adjacentWalls)
                                {
                                    var geoElem = adjacentWall.get_Geometry(optionSolid);
                                    bool exitLoopWall = false;
                                    
                                    // The foreach casts each geometry object to Solid, so a
                                    // non-Solid object throws InvalidCastException, and the catch
                                    // below ends the whole probing pass for this element.
                                    foreach (Solid solid in geoElem)
                                    {
                                        if (exitLoopWall)
                                            break;
                                        
                                        foreach (Face face in solid.Faces)
                                        {
                                            if (exitLoopWall)
                                                break;
                                            // The test line depends only on the unknown face, not
                                            // on the wall face being tested, so the same line is
                                            // rebuilt for each wall face it is compared with.
                                            var sideFace = adjSideFaceDict[boundFaceInfo];
                                            var sideFaceBox = sideFace.GetBoundingBox();
                                            var intPoint = sideFace.Evaluate((sideFaceBox.Min + sideFaceBox.Max) * 0.5);
                                            var faceNormal = sideFace.ComputeNormal((sideFaceBox.Min + sideFaceBox.Max) * 0.5);
                                            var testLine = Line.CreateBound(intPoint - faceNormal.Normalize().Multiply(0.08), intPoint + faceNormal.Normalize().Multiply(0.08));
                                            if (face.Intersect(testLine) != SetComparisonResult.Disjoint)
                                            {
                                                if (!spatialElementAdjacentsBoundaryInfo.AdjacentWallFaces.ContainsKey(adjacentWall.Id))
                                                {
                                                    spatialElementAdjacentsBoundaryInfo.AdjacentWallFaces.Add(adjacentWall.Id, new List<BoundaryFaceInfo>());
                                                }
                                                spatialElementAdjacentsBoundaryInfo.AdjacentWallFaces[adjacentWall.Id].Add(boundFaceInfo);
                                                removedFaces.Add(boundFaceInfo);
                                                // The flag stops the scan of this wall's remaining
                                                // faces, but the other joined walls are still
                                                // probed, so one face can be filed under more than
                                                // one wall and listed more than once for removal.
                                                exitLoopWall = true;
                                            }
                                        }

                                    }
                                }
                            }
                            // Matched faces are removed only after the loop, because removing
                            // items from a collection while enumerating it with foreach throws.
                            foreach (var face in removedFaces)
                            {
                                spatialElementAdjacentsBoundaryInfo.AdjacentUknownSideFaces.Remove(face);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    
                    // Runs only when no floor bounded the element. FindFloors supplies floors
                    // under its footprint, and each floor's top faces are sampled once each. A
                    // vertical line from 0.08 below to 0.04 above the sample point is tested
                    // against every face of the element's own geometry, and the faces it meets are
                    // filed under that floor.
                    if (spatialElementAdjacentsBoundaryInfo.AdjacentFloors.Any() == false)
                    {
                        spatialElementAdjacentsBoundaryInfo.AdjacentFloors.AddRange(FindFloors(document, se, option));
                        var geoElem = se.get_Geometry(optionSolid);
                        var spaceFaces = new List<Face>();
                        // The same foreach cast to Solid applies to the element's geometry. An
                        // exception here goes to the outer catch and is logged.
                        foreach (Solid solid in geoElem)
                        {
                            foreach (Face face in solid.Faces)
                            {
                                spaceFaces.Add(face);
                            }
                        }
                        foreach (var id in spatialElementAdjacentsBoundaryInfo.AdjacentFloors)
                        {
                            var host = document.GetElement(id) as HostObject;
                            var topFaces = HostObjectUtils.GetTopFaces(host);
                            foreach (var reference in topFaces)
                            {
                                var topFace = host.GetGeometryObjectFromReference(reference) as Face;
                                // The sample point is the top face's UV box maximum halved, which
                                // is the box centre only when the minimum is (0,0). With a maximum
                                // of (6,4), it evaluates (3,2).
                                var intPoint = topFace.Evaluate(topFace.GetBoundingBox().Max * 0.5);
                                var testLine = Line.CreateBound(new XYZ(intPoint.X, intPoint.Y, intPoint.Z - 0.08), new XYZ(intPoint.X, intPoint.Y, intPoint.Z + 0.04));
                                foreach (var face in spaceFaces)
                                {
                                    if (face.Intersect(testLine) != SetComparisonResult.Disjoint)
                                    {
                                        if (!spatialElementAdjacentsBoundaryInfo.AdjacentFloorFaces.ContainsKey(id))
                                        {
                                            spatialElementAdjacentsBoundaryInfo.AdjacentFloorFaces.Add(id, new List<BoundaryFaceInfo>());
                                        }
                                        var boundFaceInfo = face.GetBoundaryFaceInfo();
                                        spatialElementAdjacentsBoundaryInfo.AdjacentFloorFaces[id].Add(boundFaceInfo);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AssocHandling.AssocHandler.Logger?.LogException(ex);
                }
            }

            return spatialElementsBoundaryAdjacency;
        }

        /// <summary>
        /// Extrudes each boundary loop of the spatial element 0.08 downward and collects floor
        /// instances that intersect that thin slab. Outer and inner loops are extruded separately,
        /// so a floor touching more than one loop appears once per loop in the result.
        /// </summary>
        public static List<ElementId> FindFloors(Document document, SpatialElement spatialElement, SpatialElementBoundaryOptions spatialElementBoundaryOption)
        {
            List<ElementId> elmIds = new List<ElementId>();
            foreach (IList<BoundarySegment> segmentList in spatialElement.GetBoundarySegments(spatialElementBoundaryOption))
            {
                List<Curve> curveList = new List<Curve>();
                foreach (BoundarySegment segment in segmentList)
                {
                    curveList.Add(segment.Curve);
                }
                // CurveLoop.Create takes the segment curves in boundary order to form one closed
                // loop per segment list.
                CurveLoop curveLoop = CurveLoop.Create(curveList);
                List<CurveLoop> curveLoopList = new List<CurveLoop>();
                curveLoopList.Add(curveLoop);
                Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, -XYZ.BasisZ, 0.08);
                var levelCollector = new FilteredElementCollector(document);
                // These collector calls narrow the same collector in place, so their return values
                // need not be captured before ToElementIds.
                levelCollector.OfCategory(BuiltInCategory.OST_Floors);
                levelCollector.WhereElementIsNotElementType();
                levelCollector.WherePasses(new ElementIntersectsSolidFilter(solid));
                elmIds.AddRange(levelCollector.ToElementIds());

            }
            return elmIds;
        }
        /// <summary>
        /// Makes one upward extrusion of extrusionHeight for each boundary loop, measured at the
        /// given boundary location. Inner loops come back as separate solids rather than holes cut
        /// from the outer one, and the list is in the order GetBoundarySegments returns the loops.
        /// </summary>
        public static List<Solid> GetSpatialElementExtrusionSolids(Document document, SpatialElement spatialElement, double extrusionHeight, SpatialElementBoundaryLocation sebc)
        {
            SpatialElementBoundaryOptions option = new Autodesk.Revit.DB.SpatialElementBoundaryOptions { StoreFreeBoundaryFaces = true, SpatialElementBoundaryLocation = sebc };
            var solidList = new List<Solid>();
            foreach (IList<BoundarySegment> segmentList in spatialElement.GetBoundarySegments(option))
            {
                List<Curve> curveList = new List<Curve>();
                foreach (BoundarySegment segment in segmentList)
                {
                    curveList.Add(segment.Curve);
                }
                CurveLoop curveLoop = CurveLoop.Create(curveList);
                List<CurveLoop> curveLoopList = new List<CurveLoop>();
                curveLoopList.Add(curveLoop);
                Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, XYZ.BasisZ, extrusionHeight);
                solidList.Add(solid);

            }
            return solidList;
        }
    }


}
