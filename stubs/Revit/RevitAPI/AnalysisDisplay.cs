// Stand-in for the Revit API (RevitAPI.dll): analysis display styles and the spatial field manager
// of a view, kept as plain settings in memory.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public enum AnalysisDisplayStyleColorSettingsType { GradientColor, SolidColorRanges }
    public enum AnalysisDisplayStyleMarkerType { Square, Circle, Triangle }
    public enum AnalysisDisplayStyleMarkerTextLabelType { ShowAll, ShowNone, ShowOnlyMinMax }

    public class AnalysisDisplayColorEntry
    {
        /// <summary>
        /// The color is not kept in this stub; in Revit the entry holds the color it was made with.
        /// </summary>
        public AnalysisDisplayColorEntry(Color color) { }
    }

    public class AnalysisDisplayColorSettings
    {
        public Color MaxColor { get; set; }
        public Color MinColor { get; set; }
        public AnalysisDisplayStyleColorSettingsType ColorSettingsType { get; set; }
        /// <summary>
        /// The map is dropped in this stub; Revit stores the intermediate colors with the settings.
        /// </summary>
        public void SetIntermediateColors(IList<AnalysisDisplayColorEntry> map) { }
    }

    public class AnalysisDisplayLegendSettings { }

    public class AnalysisDisplayColoredSurfaceSettings
    {
        public Color GridColor { get; set; }
        public bool ShowGridLines { get; set; }
        public bool ShowContourLines { get; set; }
    }

    public class AnalysisDisplayMarkersAndTextSettings
    {
        public AnalysisDisplayStyleMarkerType MarkerType { get; set; }
        public AnalysisDisplayStyleMarkerTextLabelType TextLabelType { get; set; }
    }

    public class AnalysisDisplayDeformedShapeSettings
    {
        public Color GridColor { get; set; }
        public bool ShowGridLines { get; set; }
        public bool ShowContourLines { get; set; }
    }

    public class AnalysisDisplayStyle : Element
    {
        private AnalysisDisplayStyle(Document document, string name, object surfaceSettings, AnalysisDisplayColorSettings colorSettings, AnalysisDisplayLegendSettings legendSettings)
            : base(document, name, BuiltInCategory.INVALID)
        {
            SurfaceSettings = surfaceSettings; ColorSettings = colorSettings; LegendSettings = legendSettings;
        }
        internal object SurfaceSettings { get; }
        internal AnalysisDisplayColorSettings ColorSettings { get; }
        internal AnalysisDisplayLegendSettings LegendSettings { get; }

        public static ElementId FindByName(Document document, string name) =>
            document.elements.OfType<AnalysisDisplayStyle>().FirstOrDefault(s => s.Name == name)?.Id ?? ElementId.InvalidElementId;

        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayColoredSurfaceSettings surfaceSettings, AnalysisDisplayColorSettings colorSettings, AnalysisDisplayLegendSettings legendSettings)
            => new AnalysisDisplayStyle(document, name, surfaceSettings, colorSettings, legendSettings);

        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayMarkersAndTextSettings markerSettings, AnalysisDisplayColorSettings colorSettings, AnalysisDisplayLegendSettings legendSettings)
            => new AnalysisDisplayStyle(document, name, markerSettings, colorSettings, legendSettings);

        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayDeformedShapeSettings deformedShapeSettings, AnalysisDisplayColorSettings colorSettings, AnalysisDisplayLegendSettings legendSettings)
            => new AnalysisDisplayStyle(document, name, deformedShapeSettings, colorSettings, legendSettings);
    }

    public class AnalysisResultSchema
    {
        public AnalysisResultSchema(string name, string description) { Name = name; }
        public string Name { get; set; }
    }

    public class SpatialFieldManager : Element
    {
        private readonly List<AnalysisResultSchema> results = new List<AnalysisResultSchema>();
        private SpatialFieldManager(View view, int numberOfMeasurements) : base(view.Document, "Spatial Field Manager", BuiltInCategory.INVALID)
        {
            this.view = view; NumberOfMeasurements = numberOfMeasurements;
        }
        private readonly View view;

        public int NumberOfMeasurements { get; }

        public static SpatialFieldManager GetSpatialFieldManager(View view) =>
            view.Document.elements.OfType<SpatialFieldManager>().FirstOrDefault(m => m.view == view);
        public static SpatialFieldManager CreateSpatialFieldManager(View view, int numberOfMeasurements) =>
            new SpatialFieldManager(view, numberOfMeasurements);

        /// <summary>
        /// The body is empty in this stub; in Revit Clear removes the analysis results the manager
        /// displays.
        /// </summary>
        public void Clear() { }
        public IList<int> GetRegisteredResults() => Enumerable.Range(0, results.Count).ToList();
        public AnalysisResultSchema GetResultSchema(int idx) => results[idx];
        public int RegisterResult(AnalysisResultSchema resultSchema) { results.Add(resultSchema); return results.Count - 1; }
    }
}
