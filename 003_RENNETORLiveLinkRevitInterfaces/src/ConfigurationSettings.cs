/*
 * Holds synchronization options: boolean flags, a room extension mode, and lists of selected
 * rooms, levels, categories and elements, with per-element detail levels and selection-creation
 * targets. The constructor is private, so instances come from the static factories, and
 * CopySettings clones an instance with either shared or freshly copied lists. ToXml and FromXml
 * round-trip every member except CompiledElements through a single XML element, joining list
 * values with spaces. CompileElementsForSynchronization passes the selections to a caller-supplied
 * compiler and keeps that compiler as CompiledElements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public class ConfigurationSettings : IConfigurationSettings
    {
        /// <summary>
        /// Stores every argument as given, and list arguments are kept by reference rather than
        /// copied. Both factories pass arguments by position, so the parameter order must stay in
        /// step with theirs, including rooms before levels and the interior-walls flag before the
        /// surfaces flag.
        /// </summary>
        private ConfigurationSettings(RoomExtension wallExtension, bool synchronizeElements,
            bool synchronizeRoomBoundingElements, bool synchronizeSurfacesForRoomBoundingElements,
            bool synchronizeSurfaceOpenings, bool syncrhonizeRoomInteriorWalls,
            bool interiorWallsAsSurfaces, bool createBoundarySelections, bool createElementsSelections,
            List<string> selectedElements, List<int> selectedCategories, List<string> selectedRooms,
            List<int> selectedLevels, List<Tuple<string, DetailLevel>> selectedElementDetails, 
            List<int> createCategorySelections, List<string> createElementSelections)
        {
            SynchronizeElements = synchronizeElements;
            CreateElementSelections = createElementSelections;
            CreateCategorySelections = createCategorySelections;
            SelectedElementDetails = selectedElementDetails;
            SelectedLevels = selectedLevels;
            SelectedRooms = selectedRooms;
            SelectedCategories = selectedCategories;
            SelectedElements = selectedElements;
            CreateElementsSelections = createElementsSelections;
            CreateBoundarySelections = createBoundarySelections;
            SyncrhonizeRoomInteriorWalls = syncrhonizeRoomInteriorWalls;
            InteriorWallsAsSurfaces = interiorWallsAsSurfaces;
            SynchronizeSurfaceOpenings = synchronizeSurfaceOpenings;
            SynchronizeRoomBoundingElements = synchronizeRoomBoundingElements;
            SynchronizeSurfaceRoomBoundingElements = synchronizeSurfacesForRoomBoundingElements;
            RoomExtension = wallExtension;
        }

        public RoomExtension RoomExtension { get; private set; }

        /// <summary>
        /// SynchronizeElements, InteriorWallsAsSurfaces and the two create-selection lists have
        /// public setters because the interface declares them settable; every other member is
        /// assigned only inside this class.
        /// </summary>
        public bool SynchronizeElements { get; set; }

        public bool SynchronizeRoomBoundingElements { get; private set; }

        public bool SynchronizeSurfaceRoomBoundingElements { get; private set; }

        public bool SynchronizeSurfaceOpenings { get; private set; }

        public bool SyncrhonizeRoomInteriorWalls { get; private set; }

        public bool InteriorWallsAsSurfaces { get; set; }

        public bool CreateBoundarySelections { get; private set; }

        public bool CreateElementsSelections { get; private set; }

        public List<string> SelectedElements { get; private set; }

        public List<int> SelectedCategories { get; private set; }

        public List<string> SelectedRooms { get; private set; }

        public List<int> SelectedLevels { get; private set; }

        /// <summary>
        /// Pairs an element id string with the detail level to use for it. ToXml writes these as
        /// nested nodes, not as a space-joined string.
        /// </summary>
        public List<Tuple<string, DetailLevel>> SelectedElementDetails { get; private set; }

        public List<int> CreateCategorySelections { get; set; }

        public List<string> CreateElementSelections { get; set; }

        /// <summary>
        /// No constructor or factory sets this, so it is null until
        /// CompileElementsForSynchronization runs. ToXml does not write it and FromXml does not
        /// read it.
        /// </summary>
        public IConfigurationSettingsElementsCompiler CompiledElements { get; private set; }

        /// <summary>
        /// Defaults are: extend rooms to walls; synchronize elements, room-bounding elements,
        /// openings and interior walls; no surfaces for room-bounding elements; no interior walls
        /// as surfaces; both selection-creation flags on; every list new and empty.
        /// </summary>
        public static ConfigurationSettings CreateDefaultSettings()
        {
            // default parameters for the configuration parameter
            var wallExtension = RoomExtension.ExtendToWalls;
            var synchronizeElements = true;
            var synchronizeRoomBoundingElements = true;
            var synchronizeSurfacesForRoomBoundingElements = false;
            var synchronizeSurfacesForOpenings = true;
            var syncrhonizeRoomInteriorWalls = true;
            var interiorWallAsSurfaces = false;
            var createBoundarySelections = true;
            var createElementsSelections = true;
            var selectedElements = new List<string>();
            var selectedCategories = new List<int>();
            var selectedElementDetails = new List<Tuple<string, DetailLevel>>();
            var createCategorySelections = new List<int>();
            var createElementSelections = new List<string>();
            var selectedLevels = new List<int>();

            // The rooms list has no local variable and is created inline here, so it starts empty
            // like the other lists.
            return new ConfigurationSettings(wallExtension, synchronizeElements, synchronizeRoomBoundingElements,
                synchronizeSurfacesForRoomBoundingElements, synchronizeSurfacesForOpenings,
                syncrhonizeRoomInteriorWalls, interiorWallAsSurfaces, createBoundarySelections,
                createElementsSelections, selectedElements,
                selectedCategories, new List<string>(), selectedLevels, selectedElementDetails, createCategorySelections, 
                createElementSelections);
        }

        /// <summary>
        /// MemberwiseClone copies every field. With shallowCopy true, both objects therefore share
        /// all seven lists, and a change to a list in one shows in the other. CompiledElements
        /// stays shared in both modes.
        /// </summary>
        public static ConfigurationSettings CopySettings(ConfigurationSettings settings, bool shallowCopy = false)
        {
            // Making sure we get a deep copy of the settings
            var copiedSettings = (ConfigurationSettings)settings.MemberwiseClone();

            if (shallowCopy)
            {
                return copiedSettings;
            }

            // Each list is replaced by a new list holding the same entries. The strings, ints and
            // immutable tuples inside are not duplicated, but adding to or removing from one
            // object's list no longer affects the other.
            copiedSettings.CreateCategorySelections = new List<int>();
            copiedSettings.CreateCategorySelections.AddRange(settings.CreateCategorySelections);

            copiedSettings.CreateElementSelections = new List<string>();
            copiedSettings.CreateElementSelections.AddRange(settings.CreateElementSelections);

            copiedSettings.SelectedElementDetails = new List<Tuple<string, DetailLevel>>();
            copiedSettings.SelectedElementDetails.AddRange(settings.SelectedElementDetails);

            copiedSettings.SelectedCategories = new List<int>();
            copiedSettings.SelectedCategories.AddRange(settings.SelectedCategories);

            copiedSettings.SelectedElements = new List<string>();
            copiedSettings.SelectedElements.AddRange(settings.SelectedElements);

            copiedSettings.SelectedLevels = new List<int>();
            copiedSettings.SelectedLevels.AddRange(settings.SelectedLevels);

            copiedSettings.SelectedRooms = new List<string>();
            copiedSettings.SelectedRooms.AddRange(settings.SelectedRooms);

            return copiedSettings;
        }

        /// <summary>
        /// Unlike the deep path of CopySettings, the lists passed in are stored directly, so the
        /// caller and the new settings share them.
        /// </summary>
        public static ConfigurationSettings CreateSettings(RoomExtension wallExtension,
            bool synchronizeElements, bool synchronizeRoomBoundingElements,
            bool synchronizeSurfacesForRoomBoundingElements, bool synchronizeSurfacesForOpenings,
            bool syncrhonizeRoomInteriorWalls, 
                                                           bool interiorWallsAsSurfaces,
            bool createBoundarySelections,
            bool createElementsSelections, List<string> selectedElements,
            List<int> selectedCategories, List<string> selectedRooms,
            List<int> selectedLevels, List<Tuple<string, DetailLevel>> selectedElementDetails, 
            List<int> createSelectionCategories, List<string> createSelectionsForElements)
        {
            var settings = new ConfigurationSettings(wallExtension, synchronizeElements,
                synchronizeRoomBoundingElements,
                synchronizeSurfacesForRoomBoundingElements, synchronizeSurfacesForOpenings,
                syncrhonizeRoomInteriorWalls, interiorWallsAsSurfaces, createBoundarySelections,
                createElementsSelections, selectedElements, selectedCategories, selectedRooms, selectedLevels, 
                selectedElementDetails, createSelectionCategories, createSelectionsForElements);
            return settings;
        }

        public XElement ToXml()
        {
            // Each detail tuple holds two values, so it becomes its own Element node with ID and
            // DetailLevel children.
            var selectedElementDetailsNode = new XElement("SelectedElementDetails");
            foreach (var elementDetail in SelectedElementDetails)
            {
                var elementNode = new XElement("Element",
                    new XElement("ID", elementDetail.Item1), new XElement("DetailLevel", elementDetail.Item2));
                selectedElementDetailsNode.Add(elementNode);
            }
            // Booleans and enums are written as their text forms, which FromXml parses back. The
            // surfaces flag is written under the tag SynchronizeSurfacesForRoomBoundingElements,
            // which differs from the property name. FromXml reads that same tag, so the two must
            // change together.
            var xmlConfiguration = new XElement("ConfigurationSettings",
                new XElement("SynchronizeElements", SynchronizeElements),
                new XElement("CreateElementsSelections", CreateElementsSelections),
                new XElement("CreateBoundarySelections", CreateBoundarySelections),
                new XElement("SyncrhonizeRoomInteriorWalls", SyncrhonizeRoomInteriorWalls),
                new XElement("InteriorWallsAsSurfaces", InteriorWallsAsSurfaces),
                new XElement("SynchronizeSurfaceOpenings", SynchronizeSurfaceOpenings),
                new XElement("SynchronizeRoomBoundingElements", SynchronizeRoomBoundingElements),
                new XElement("SynchronizeSurfacesForRoomBoundingElements",
                    SynchronizeSurfaceRoomBoundingElements),
                new XElement("RoomExtension", RoomExtension),
                new XElement("CreateElementSelections",
                    CreateElementSelections.Aggregate("", (values, next) => string.Format("{0} {1}", values, next))),
                new XElement("CreateCategorySelections",
                    CreateCategorySelections.Aggregate("", (values, next) => string.Format("{0} {1}", values, next))),
                selectedElementDetailsNode,
                new XElement("SelectedLevels",
                    SelectedLevels.Aggregate("", (values, next) => string.Format("{0} {1}", values, next))),
                new XElement("SelectedRooms",
                    SelectedRooms.Aggregate("", (values, next) => string.Format("{0} {1}", values, next))),
                new XElement("SelectedCategories",
                    SelectedCategories.Aggregate("", (values, next) => string.Format("{0} {1}", values, next))),
                new XElement("SelectedElements",
                    SelectedElements.Aggregate("", (values, next) => string.Format("{0} {1}", values, next))));
            return xmlConfiguration;
        }

        /// <summary>
        /// Reads every tag that ToXml writes. XElement.Element returns null for a missing child, so
        /// any absent tag makes .Value throw. bool.Parse, int.Parse and Enum.Parse throw on
        /// malformed text, and any fields assigned before the failing one keep their new values.
        /// </summary>
        public void FromXml(XElement settingsNode)
        {
            SynchronizeElements = bool.Parse(settingsNode.Element("SynchronizeElements").Value);
            CreateElementsSelections = bool.Parse(settingsNode.Element("CreateElementsSelections").Value);
            CreateBoundarySelections = bool.Parse(settingsNode.Element("CreateBoundarySelections").Value);
            SyncrhonizeRoomInteriorWalls = bool.Parse(settingsNode.Element("SyncrhonizeRoomInteriorWalls").Value);
            InteriorWallsAsSurfaces = bool.Parse(settingsNode.Element("InteriorWallsAsSurfaces").Value);
            SynchronizeSurfaceOpenings = bool.Parse(settingsNode.Element("SynchronizeSurfaceOpenings").Value);
            SynchronizeRoomBoundingElements = bool.Parse(settingsNode.Element("SynchronizeRoomBoundingElements").Value);
            SynchronizeSurfaceRoomBoundingElements =
                bool.Parse(settingsNode.Element("SynchronizeSurfacesForRoomBoundingElements").Value);
            // Enum.Parse expects the member name that ToXml wrote, such as ExtendToWallCenterLine.
            RoomExtension =
                (RoomExtension) System.Enum.Parse(typeof (RoomExtension),
                    settingsNode.Element("RoomExtension").Value);

            // Parsed values are appended to the lists already held, which are not cleared first.
            // Loading into fresh default settings therefore yields exactly the stored values.
            // Splitting on spaces with RemoveEmptyEntries turns " 3 7" into "3" and "7", and turns
            // an empty value into no entries.
            var createElementSelections = settingsNode.Element("CreateElementSelections").Value;
            foreach (var createElementSelectionString in createElementSelections.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                CreateElementSelections.Add(createElementSelectionString);
            }

            var createCategorySelections = settingsNode.Element("CreateCategorySelections").Value;
            foreach (var createCategorySelectionString in createCategorySelections.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                CreateCategorySelections.Add(int.Parse(createCategorySelectionString));
            }

            // Each Element child must contain ID and DetailLevel children. The tuples are rebuilt
            // in document order.
            var selectedElementDetailsElements = settingsNode.Element("SelectedElementDetails").Elements("Element");
            foreach (var selectedElementDetailsElement in selectedElementDetailsElements)
            {
                var id = selectedElementDetailsElement.Element("ID").Value;
                var detailLevel =
                    (DetailLevel) System.Enum.Parse(typeof (DetailLevel), selectedElementDetailsElement.Element("DetailLevel").Value);
                SelectedElementDetails.Add(new Tuple<string, DetailLevel>(id, detailLevel));
            }

            var selectedLevelsString = settingsNode.Element("SelectedLevels").Value;
            foreach (var selectedLevelString in selectedLevelsString.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries))
            {
                SelectedLevels.Add(int.Parse(selectedLevelString));
            }

            var selectedRoomsString = settingsNode.Element("SelectedRooms").Value;
            foreach (var selectedRoomString in selectedRoomsString.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries))
            {
                SelectedRooms.Add(selectedRoomString);
            }

            var selectedCategoriesString = settingsNode.Element("SelectedCategories").Value;
            foreach (var selectedCategoryString in selectedCategoriesString.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries))
            {
                SelectedCategories.Add(int.Parse(selectedCategoryString));
            }

            var selectedElementsString = settingsNode.Element("SelectedElements").Value;
            foreach (var selectedElementString in selectedElementsString.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries))
            {
                SelectedElements.Add(selectedElementString);
            }
        }

        /// <summary>
        /// Rooms reach the compiler only when both the room and level lists are non-null and
        /// non-empty. Elements reach it only when SynchronizeElements is true and both the category
        /// and element lists are non-empty. AddRooms, when called, runs before AddElements.
        /// </summary>
        public void CompileElementsForSynchronization(ref IConfigurationSettingsElementsCompiler configurationSettingsElementsCompiler)
        {
            if (SelectedRooms != null && SelectedLevels != null && SelectedRooms.Count > 0 && SelectedLevels.Count > 0)
            {
                configurationSettingsElementsCompiler.AddRooms(SelectedRooms, SelectedLevels);
            }
            
            // Add the elements selected to the mapping collection
            // Only treat it if it has actually been selected by the user (to some degree)
            if (SynchronizeElements && SelectedCategories != null && SelectedElements != null &&
                SelectedCategories.Count > 0
                && SelectedElements.Count > 0)
            {
                // Detail levels and the two create-selection lists are passed along with no
                // emptiness check of their own, so they may be empty.
                configurationSettingsElementsCompiler.AddElements(SelectedElements, SelectedCategories,
                    SelectedElementDetails, CreateElementSelections, CreateCategorySelections);
            }

            // The compiler is stored whether or not anything was added to it, so CompiledElements
            // is the same object the caller passed in.
            CompiledElements = configurationSettingsElementsCompiler;
        }
    }
}
