// Stand-in for the Revit API (RevitAPI.dll): the enumerations the add-in uses. Values are the
// stand-in's own; a category's id is the integer value of its BuiltInCategory.
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000100,
        OST_Windows,
        OST_Doors,
        OST_Floors,
        OST_Roofs,
        OST_Ceilings,
        OST_Rooms,
        OST_MEPSpaces,
        OST_StructuralColumns,
        OST_Columns,
        OST_Stairs,
        OST_CurtainWallPanels,
        OST_CurtainWallMullions,
        OST_GenericAnnotation,
        OST_GenericModel,
        OST_Furniture,
        OST_Levels,
        OST_VolumeOfInterest,
        OST_CLines,
        OST_CADLinks,
        OST_ImportObjectStyles,
        OST_Mass,
        OST_Views,
        OST_Lines,
        OST_SketchLines,
        OST_ProjectInformation,
        OST_Phases,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ROOM_PHASE = -1000100,
        ELEM_TYPE_PARAM,
        ELEM_FAMILY_AND_TYPE_PARAM,
        ELEM_FAMILY_PARAM,
        ROOM_NAME,
        ROOM_NUMBER,
        ROOM_AREA,
        ROOM_VOLUME,
        ROOM_HEIGHT,
        LEVEL_ELEV,
        PHASE_CREATED,
        PHASE_DEMOLISHED,
        WALL_ATTR_WIDTH_PARAM,
        HOST_AREA_COMPUTED,
        HOST_VOLUME_COMPUTED,
    }

    public enum ElementOnPhaseStatus { None, Past, Existing, Demolished, New, Temporary, Future }
    public enum WallKind { Unknown = -1, Basic, Curtain, Stacked }
    public enum WallFunction { Interior, Exterior, Foundation, Retaining, Soffit, CoreShaft }
    public enum ViewType { Undefined, FloorPlan, EngineeringPlan, AreaPlan, CeilingPlan, Elevation, Section, Detail, ThreeD, Schedule, DraftingView, DrawingSheet, Legend, Report, ProjectBrowser, SystemBrowser, CostReport, LoadsReport, PresureLossReport, ColumnSchedule, PanelSchedule, Walkthrough, Rendering, Internal }
    public enum ViewFamily { Invalid, ThreeDimensional, FloorPlan, CeilingPlan, Section, Elevation, Drafting, Schedule, Sheet }
    public enum SubfaceType { Top, Bottom, Side }
    public enum SpatialElementBoundaryLocation { Finish, Center, CoreBoundary, CoreCenter }
    public enum UnitType { UT_Undefined = -2, UT_Custom = -1, UT_Length = 0, UT_Area, UT_Volume, UT_Angle }
    public enum UnitSystem { Metric, Imperial }
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }
    public enum FailureProcessingResult { Continue, ProceedWithCommit, WaitForUserInput, ProceedWithRollBack }
    public enum DuplicateTypeAction { Abort, UseDestinationTypes }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2,
        DUT_CUSTOM = -1,
        DUT_METERS = 0,
        DUT_CENTIMETERS,
        DUT_MILLIMETERS,
        DUT_DECIMAL_FEET,
        DUT_FEET_FRACTIONAL_INCHES,
        DUT_FRACTIONAL_INCHES,
        DUT_DECIMAL_INCHES,
        DUT_METERS_CENTIMETERS,
        DUT_DECIMETERS,
        DUT_DECIMAL_DEGREES,
        DUT_DEGREES_AND_MINUTES,
        DUT_RADIANS,
    }
}

namespace Autodesk.Revit.DB
{
    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_IDENTITY_DATA = -5000100,
        PG_CONSTRAINTS,
        PG_GEOMETRY,
        PG_MATERIALS,
        PG_PHASING,
        PG_DATA,
        PG_GENERAL,
    }

    public static class LabelUtils
    {
        /// <summary>The group's name in words, e.g. "Identity Data".</summary>
        public static string GetLabelFor(BuiltInParameterGroup parameterGroup)
        {
            // Builds the label from the enum name, so PG_IDENTITY_DATA gives Identity Data and
            // INVALID gives Invalid. Revit looks the label up in its own localized resources, so
            // its text can differ in wording and follows the session language.
            var words = parameterGroup.ToString().Replace("PG_", "").Split('_');
            return string.Join(" ", System.Linq.Enumerable.Select(words, w => w.Substring(0, 1) + w.Substring(1).ToLowerInvariant()));
        }
    }
}
