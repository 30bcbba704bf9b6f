/*
 * Declares two two-member option enums and the settings contract that ConfigurationSettings
 * implements. Most members here are read-only. SynchronizeElements, InteriorWallsAsSurfaces and
 * the two create-selection lists are settable. ToXml and FromXml form a save and load pair.
 * CompileElementsForSynchronization takes the compiler by ref and fills it, and CompiledElements
 * exposes that compiler afterwards.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public enum RoomExtension
    {
        ExtendToWalls,
        ExtendToWallCenterLine
    }

    public enum DetailLevel
    {
        BoundingBox,
        Original
    }

    public interface IConfigurationSettings
    {
        bool SynchronizeSurfaceOpenings { get; }
        bool SynchronizeSurfaceRoomBoundingElements { get; }

        void CompileElementsForSynchronization(ref IConfigurationSettingsElementsCompiler configurationSettingsElementsCompiler);
        IConfigurationSettingsElementsCompiler CompiledElements { get; }

        RoomExtension RoomExtension { get; }

        bool SynchronizeElements { get; set; }

        bool SynchronizeRoomBoundingElements { get; }

        bool SyncrhonizeRoomInteriorWalls { get; }

        bool InteriorWallsAsSurfaces { get; set; }

        bool CreateBoundarySelections { get; }
        bool CreateElementsSelections { get; }

        List<string> SelectedElements { get; }

        List<int> SelectedCategories { get; }

        List<string> SelectedRooms { get; }

        List<int> SelectedLevels { get; }

        List<Tuple<string, DetailLevel>> SelectedElementDetails { get; }

        List<int> CreateCategorySelections { get; set; }

        List<string> CreateElementSelections { get; set; }

        XElement ToXml();

        void FromXml(XElement settingsNode);
    }
}
