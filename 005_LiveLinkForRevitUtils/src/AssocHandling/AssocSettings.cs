/*
 * Holds one independent set of association state: configurations, spatial-element boundary
 * adjacency, five dictionaries of association infos keyed by string, the face label counter, the
 * last synchronization time and a BIMChangeHandler. AssocHandler keeps one instance per handler id
 * and forwards to it. CreateXmlAssocInformation serializes that state into XMLAssocInformation,
 * taking the configuration part from CreateConfigurationSettingsXml. Reset swaps each collection
 * for a fresh one without touching the counter, the synchronization time, the version handler or
 * the logger.
 */
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.Interfaces.VersionHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace LiveLinkForRevitUtils.AssocHandling
{
    public class AssocSettings
    {
        public Dictionary<string, Configuration> Configurations = new Dictionary<string, Configuration>();
        /// <summary>
        /// Not set by the constructor, so it stays null until Reset or the setter assigns it.
        /// </summary>
        public SpatialElementsBoundaryAdjacency SpatialElementBoundaryAdjacency { get; set; } 

        public Dictionary<string, SpatialElementAssocInfo> SpatialElementAssocInfos = new Dictionary<string, SpatialElementAssocInfo>();
        public Dictionary<string, EnergySurfaceAssocInfo> EnergySurfaceAssocInfos = new Dictionary<string, EnergySurfaceAssocInfo>();
        public Dictionary<string, EnergyOpeningAssocInfo> EnergyOpeningAssocInfos = new Dictionary<string, EnergyOpeningAssocInfo>();
        public Dictionary<string, SurfaceAssocInfo> SurfaceAssocInfos = new Dictionary<string, SurfaceAssocInfo>();
        public Dictionary<string, ElementAssocInfo> ElementAssocInfos = new Dictionary<string, ElementAssocInfo>();

        /// <summary>
        /// Null until CreateXmlAssocInformation runs, and set back to null by Reset.
        /// </summary>
        public XDocument XMLAssocInformation;
        public DateTime LastSynchronization { get; set; }
        
        public int FaceLabelCounter { get; set; }
        
        public IVersionHandler VersionHandler { get; private set; }

        public ILogger Logger { get; private set; }
        
        public BIMChangeHandler BIMChangeHandler = new BIMChangeHandler();

        public AssocSettings(IVersionHandler versionHandler, ILogger logger)
        {
            Logger = logger;
            VersionHandler = versionHandler;
            FaceLabelCounter = 0;
        }
       
        /// <summary>
        /// Replaces the objects rather than clearing them, so references a caller took earlier
        /// through the getters still point at the old, filled collections.
        /// </summary>
        public void Reset()
        {
            Configurations = new Dictionary<string,Configuration>(); 
            SpatialElementBoundaryAdjacency = new SpatialElementsBoundaryAdjacency();
            SpatialElementAssocInfos = new Dictionary<string, SpatialElementAssocInfo>();
            EnergySurfaceAssocInfos = new Dictionary<string, EnergySurfaceAssocInfo>();
            EnergyOpeningAssocInfos = new Dictionary<string, EnergyOpeningAssocInfo>();
            SurfaceAssocInfos = new Dictionary<string, SurfaceAssocInfo>();
            ElementAssocInfos = new Dictionary<string,ElementAssocInfo>();            
            XMLAssocInformation = null;
            BIMChangeHandler = new BIMChangeHandler();
        }

        public void InititializeFaceLabelCounter(int labelValue)
        {
            FaceLabelCounter = labelValue;
        }

        public void CreateXmlAssocInformation()
        {
            try
            {
                // The document is assigned and the root attached before the children are built, so
                // an exception part way through leaves a partly filled document in
                // XMLAssocInformation after it is logged.
                XMLAssocInformation = new XDocument();
                
                // Root children come in fixed order: LastFaceLabelCount, Configurations, Elements,
                // then TransientGeometry, which receives spatial elements, energy surfaces, energy
                // openings and surfaces in that order.
                var root = new XElement("Root");
                XMLAssocInformation.Add(root);

                var lastFaceLabelElement = new XElement("LastFaceLabelCount", FaceLabelCounter);
                var synchronizationSettings = CreateConfigurationSettingsXml(Configurations);
                var elements = new XElement("Elements");                                                      
                var transientGeometry = new XElement("TransientGeometry");

                root.Add(lastFaceLabelElement);
                root.Add(synchronizationSettings);
                root.Add(elements);
                root.Add(transientGeometry);

                foreach (ElementAssocInfo elementAssocInfo in ElementAssocInfos.Select(kvp => kvp.Value))
                {
                    elements.Add(elementAssocInfo.ToXml());
                }

                foreach (SpatialElementAssocInfo spatialAssocInfo in SpatialElementAssocInfos.Select(kvp => kvp.Value))
                {
                    transientGeometry.Add(spatialAssocInfo.ToXml());
                }

                foreach (EnergySurfaceAssocInfo energySurfaceAssocInfo in
                    EnergySurfaceAssocInfos.Select(kvp => kvp.Value))
                {
                    transientGeometry.Add(energySurfaceAssocInfo.ToXml());
                }

                foreach (EnergyOpeningAssocInfo energyOpeningAssocInfo in
                    EnergyOpeningAssocInfos.Select(kvp => kvp.Value))
                {
                    transientGeometry.Add(energyOpeningAssocInfo.ToXml());
                }

                foreach (SurfaceAssocInfo surfaceAssocInfo in SurfaceAssocInfos.Select(kvp => kvp.Value))
                {
                    transientGeometry.Add(surfaceAssocInfo.ToXml());
                }
            }
            catch(Exception e)
            {
                Logger.LogException(e);
            } 
        }

        public XElement GetDefaultConfiguration()
        {
            // Adds a default configuration only when none is stored; the lookup below then reads
            // it by DefaultConfigurationId, which relies on the new configuration's Id matching
            // that constant.
            if (!Configurations.ContainsKey(Configuration.DefaultConfigurationId))
            {
                var newConfig = Configuration.CreateDefaultConfiguration();
                Configurations[newConfig.Id] = newConfig;
                // A count above one means other configurations were already present, e.g. one
                // existing configuration plus the new default gives 2, so the default is added
                // unselected; with an empty dictionary it keeps the selection state it was created
                // with.
                if (Configurations.Count > 1)
                {
                    newConfig.Selected = false;
                }
            }
            return Configurations[Configuration.DefaultConfigurationId].GetConfigurationXml();
        }

        public XElement CreateConfigurationSettingsXml(Dictionary<string, Configuration> configurations)
        {
            XElement settings = new XElement("Configurations");
            // CreatedInVersion is written first and only when a version handler was supplied.
            if (VersionHandler != null)
            {
                var createdInVersion = new XElement("CreatedInVersion", VersionHandler.CurrentVersion);
                settings.Add(createdInVersion);
            }

            // A failing configuration stops the loop; the ones already added stay in the returned
            // element, and the failure is logged only if a logger exists.
            try
            {
                foreach(Configuration config in configurations.Values)
                {
                    XElement xml = config.GetConfigurationXml();
                    settings.Add(xml);
                }
            }
            catch (Exception e)
            {
                if (Logger != null)
                {
                    Logger.Log("Failed to create synchronization settings xml");
                    Logger.LogException(e);
                }
            }
            
            return settings;
        }
    }
}
