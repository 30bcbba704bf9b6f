/*
 * Prepares a Revit view to show analysis results. The constructor takes the view from
 * ViewUtils.GetView and assigns a red-scale analysis display style if the view has none. It then
 * reuses, clears or recreates the view's SpatialFieldManager so that its measurement count matches
 * the request. Last, it finds or registers a result schema named Energy_analys_schema.
 * GetAnalysisDisplayStyle creates a named style only when no style of that name exists, so
 * repeated constructions share one style per choice in a document. Because these steps change the
 * document, they run inside an open transaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using LiveLinkForRevitUtils;
using Color = Autodesk.Revit.DB.Color;

namespace RENNETOR.LiveLink.Revit.GeometryHandling
{
    public class AnalysisView
    {
        /// <summary>
        /// Selects the style that GetAnalysisDisplayStyle finds or creates. Each member maps to its
        /// own style name and to surface, marker or deformed-shape settings.
        /// </summary>
        public enum EnergyAnalysDisplayStyle
        {
            GeometryStyle,
            GeometryStyleWithoutGridLines,
            MarkerStyle,
            DeformedShape
        }

        /// <summary>
        /// Result index of the schema named Energy_analys_schema in SpatialFieldManager, found or
        /// registered as the constructor's last step.
        /// </summary>
        internal int SchemaIndex { get; private set; }

        /// <summary>
        /// After construction, its NumberOfMeasurements equals the count requested from the
        /// constructor.
        /// </summary>
        internal SpatialFieldManager SpatialFieldManager { get; private set; }

        internal View view { get; private set; }


        /// <summary>
        /// numberOfMeasurements is passed on when a manager is created, and clearView only matters
        /// when an existing manager is reused.
        /// </summary>
        public AnalysisView(string viewName, Document document, EnergyAnalysDisplayStyle energyAnalysDisplayStyle, int numberOfMeasurements = 1, bool clearView = true)
        {

            view = ViewUtils.GetView(viewName, document, ViewDetailLevel.Medium);

            // The style is set only when the view has none, so a style already on the view is kept
            // and the enum argument then has no effect.
            if (view.AnalysisDisplayStyleId == ElementId.InvalidElementId)
            {
                AnalysisDisplayStyle analysisDisplayStyle = GetAnalysisDisplayStyle(energyAnalysDisplayStyle, document);
                view.AnalysisDisplayStyleId = analysisDisplayStyle.Id;
            }

            this.SpatialFieldManager = SpatialFieldManager.GetSpatialFieldManager(this.view);

            // An existing manager is reused only when its count matches. For example, a manager
            // holding 1 measurement with a request for 3 is deleted and replaced by a new one with
            // 3.
            if (this.SpatialFieldManager != null && this.SpatialFieldManager.NumberOfMeasurements == numberOfMeasurements)
            {
                // With clearView false, earlier results stay in the reused manager.
                if (clearView)
                {
                    SpatialFieldManager.Clear();
                }
            }
            else
            {
                // Null means the view had no manager, so there is nothing to delete before
                // creating one.
                if (this.SpatialFieldManager != null)
                {
                    document.Delete(this.SpatialFieldManager.Id);
                }

                this.SpatialFieldManager = SpatialFieldManager.CreateSpatialFieldManager(this.view, numberOfMeasurements);
            }
            
            // Runs after either branch, so the schema is looked up on the manager actually in use.
            // A freshly created manager has no registered results, so the schema gets registered.
            this.SchemaIndex = GetSchemaIndex(this.SpatialFieldManager, "Energy_analys_schema");
        }

        /// <summary>
        /// Returns the document's style under the name tied to displayStyle. The style is built
        /// from the shared color and legend settings only when FindByName finds none, so an
        /// existing style keeps its own settings.
        /// </summary>
        private static AnalysisDisplayStyle GetAnalysisDisplayStyle(EnergyAnalysDisplayStyle displayStyle, Document document)
        {
            AnalysisDisplayStyle analysisDisplayStyle = null;



            // Colors run from dark red (20,0,0) through 100 and 200 to red (255,0,0). They are
            // drawn as solid ranges rather than a smooth gradient.
            AnalysisDisplayColorSettings analysisDisplayColorSettings = new AnalysisDisplayColorSettings
            {
                MaxColor = new Color(255, 0, 0),
                MinColor = new Color(20, 0, 0)

            };

            analysisDisplayColorSettings.SetIntermediateColors(new List<AnalysisDisplayColorEntry>() { new AnalysisDisplayColorEntry(new Color(100, 0, 0)), new AnalysisDisplayColorEntry(new Color(200, 0, 0)) });

            analysisDisplayColorSettings.ColorSettingsType = AnalysisDisplayStyleColorSettingsType.SolidColorRanges;
            var displayLegendSettings = new AnalysisDisplayLegendSettings();

            switch (displayStyle)
            {
                case EnergyAnalysDisplayStyle.GeometryStyle:
                    {
                        string displayStyleName = "Energy Analysis Geometry Display Style";
                        // FindByName returns InvalidElementId when no style has this name, which
                        // leads to creation.
                        ElementId existingDisplayStyleId = AnalysisDisplayStyle.FindByName(document, displayStyleName);

                        if (existingDisplayStyleId == ElementId.InvalidElementId)
                        {
                            AnalysisDisplayColoredSurfaceSettings analysisDisplayColoredSurfaceSettings =
                                new AnalysisDisplayColoredSurfaceSettings
                                {
                                    GridColor = new Color(0, 255, 0),
                                    ShowGridLines = true,
                                    ShowContourLines = true
                                };

                            analysisDisplayStyle = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(document,
                                displayStyleName,
                                analysisDisplayColoredSurfaceSettings, analysisDisplayColorSettings, displayLegendSettings);
                        }

                        else
                        {
                            analysisDisplayStyle = document.GetElement(existingDisplayStyleId) as AnalysisDisplayStyle;
                        }
                        break;
                    }
                // Same settings as GeometryStyle but with grid lines hidden, under its own name,
                // so both styles can exist in one document.
                case EnergyAnalysDisplayStyle.GeometryStyleWithoutGridLines:
                    {
                        string displayStyleName = "Energy Analysis Geometry Without Grid Lines Display Style";
                        ElementId existingDisplayStyleId = AnalysisDisplayStyle.FindByName(document, displayStyleName);

                        if (existingDisplayStyleId == ElementId.InvalidElementId)
                        {
                            AnalysisDisplayColoredSurfaceSettings analysisDisplayColoredSurfaceSettings =
                                new AnalysisDisplayColoredSurfaceSettings
                                {
                                    GridColor = new Color(0, 255, 0),
                                    ShowGridLines = false,
                                    ShowContourLines = true
                                };

                            analysisDisplayStyle = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(document, displayStyleName,
                                analysisDisplayColoredSurfaceSettings, analysisDisplayColorSettings, displayLegendSettings);
                        }

                        else
                        {
                            analysisDisplayStyle = document.GetElement(existingDisplayStyleId) as AnalysisDisplayStyle;
                        }

                        break;
                    }
                // Shows triangle markers with all values labeled instead of colored surfaces.
                case EnergyAnalysDisplayStyle.MarkerStyle:
                    {
                        string displayStyleName = "Energy Analysis Marker Display Style";
                        ElementId existingDisplayStyleId = AnalysisDisplayStyle.FindByName(document, displayStyleName);

                        if (existingDisplayStyleId == ElementId.InvalidElementId)
                        {
                            AnalysisDisplayMarkersAndTextSettings analysisDisplayMarkersAndTextSettings =
                                new AnalysisDisplayMarkersAndTextSettings
                                {
                                    MarkerType = AnalysisDisplayStyleMarkerType.Triangle,
                                    TextLabelType = AnalysisDisplayStyleMarkerTextLabelType.ShowAll,
                                };


                            analysisDisplayStyle = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(document, displayStyleName,
                                analysisDisplayMarkersAndTextSettings, analysisDisplayColorSettings, displayLegendSettings);
                        }

                        else
                        {
                            analysisDisplayStyle = document.GetElement(existingDisplayStyleId) as AnalysisDisplayStyle;
                        }

                        break;
                    }
                // Uses deformed-shape settings with grid and contour lines, under a separate name.
                case EnergyAnalysDisplayStyle.DeformedShape:
                    {
                        string displayStyleName = "Energy Analysis Deformed Shape Display Style";
                        ElementId existingDisplayStyleId = AnalysisDisplayStyle.FindByName(document, displayStyleName);

                        if (existingDisplayStyleId == ElementId.InvalidElementId)
                        {
                            AnalysisDisplayDeformedShapeSettings analysisDisplayDeformedShapeSettings =
                                                              new AnalysisDisplayDeformedShapeSettings
                                                              {
                                                                  GridColor = new Color(0, 255, 0),
                                                                  ShowGridLines = true,
                                                                  ShowContourLines = true
                                                              };

                            analysisDisplayStyle = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(document, displayStyleName,
                                analysisDisplayDeformedShapeSettings, analysisDisplayColorSettings, displayLegendSettings);
                        }

                        else
                        {
                            analysisDisplayStyle = document.GetElement(existingDisplayStyleId) as AnalysisDisplayStyle;
                        }

                        break;
                    }
                // Reached only for values outside the four members, such as an integer cast to the
                // enum.
                default:
                    throw new ArgumentOutOfRangeException(nameof(displayStyle));
            }

            return analysisDisplayStyle;
        }

        /// <summary>
        /// Scans every registered result for a schema whose Name equals resultSchemaName. The loop
        /// does not stop at a match, so when several match, the last one visited wins. If none
        /// matches, a new schema is registered and its index is returned.
        /// </summary>
        private static int GetSchemaIndex(SpatialFieldManager spatialFieldManager, string resultSchemaName)
        {

            AnalysisResultSchema resultSchema = null;
            int schemaIndex = -1;

            ICollection<int> results = spatialFieldManager.GetRegisteredResults();

            foreach (int resultId in results)
            {
                AnalysisResultSchema resultSchemaLocal = spatialFieldManager.GetResultSchema(resultId);

                if (resultSchemaLocal.Name != resultSchemaName)
                {
                    continue;
                }

                resultSchema = resultSchemaLocal;
                schemaIndex = resultId;
            }

            // Registering only when nothing matches keeps repeated constructions on the same
            // manager from adding duplicate schemas.
            if (resultSchema == null)
            {

                resultSchema = new AnalysisResultSchema(resultSchemaName, "Description");
                schemaIndex = spatialFieldManager.RegisterResult(resultSchema);
            }

            return schemaIndex;
        }
    }
}
