using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using RENNETOR.LiveLink.Revit.Interfaces;
using LiveLinkForRevitUtils;
using LiveLinkForRevitUtils.AssocHandling;

namespace RENNETOR.LiveLink.Revit.GeometryHandling
{
    public class ExportEnergyGeometryForModelling
    {
        /// <summary>
        /// Exports the spaces of the configuration's rooms, and their surfaces and openings as the configuration asks,
        /// to RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.sat with its .txt mapping in the export folder.
        /// Runs inside the caller's transaction on the document.
        /// </summary>
        public static void Export(Document document, SynchronizationOptions synchronizationOptions, ConfigurationSettings configurationSettings)
        {
            var energyAnalysisDetailModelOptions = new EnergyAnalysisDetailModelOptions
            {
                Tier = GetTier(synchronizationOptions.Tier),
                ExportMullions = synchronizationOptions.ExportMullions,
                IncludeShadingSurfaces = synchronizationOptions.IncludeShadingSurfaces,
                SimplifyCurtainSystems = synchronizationOptions.SimplyCurtainSystems
            };
            var energyAnalysisDetailModel = EnergyAnalysisDetailModel.Create(document, energyAnalysisDetailModelOptions);

            // Only the room solids are needed when neither surfaces nor openings are synchronized
            var onlySpatialElementSolids = !configurationSettings.SynchronizeSurfaceRoomBoundingElements && !configurationSettings.SynchronizeSurfaceOpenings;

            using (var energyAnalysHandler = new EnergyAnalysHandler(energyAnalysisDetailModel, configurationSettings, AssocHandler.Logger))
            {
                energyAnalysHandler.SetSpatialElementsFilter(configurationSettings.CompiledElements.SpatialElementsIds);
                energyAnalysHandler.CreateSimplifiedGeometry(document, onlySpatialElementSolids);

                if (synchronizationOptions.ExportMapping)
                {
                    energyAnalysHandler.CreateEnergyAnalysMapping(document, synchronizationOptions.MappingOutput);
                }
            }
        }

        private static EnergyAnalysisDetailModelTier GetTier(Tier tier)
        {
            switch (tier)
            {
                case Tier.FirstLevel:
                    return EnergyAnalysisDetailModelTier.FirstLevelBoundaries;
                case Tier.SecondLevel:
                    return EnergyAnalysisDetailModelTier.SecondLevelBoundaries;
                default:
                    return EnergyAnalysisDetailModelTier.Final;
            }
        }
    }
}
