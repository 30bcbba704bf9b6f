/*
 * Routes static access to association state through a dictionary of AssocSettings keyed by
 * CurrentAssocHandlerId, so callers can keep several independent sets of configurations,
 * association infos, XML and face label counters and switch between them by changing that id. The
 * forwarding properties and methods all resolve the current entry through CurrentAssocSettings,
 * which creates the entry on first use with the VersionHandler and Logger set at that moment.
 * CurrentAssocHandlerId, and usually VersionHandler and Logger, must be set before any forwarding
 * member is touched. UpdateSettingsIdentifier and RemoveSettings rename or drop entries without
 * changing the current id.
 */
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.Interfaces.VersionHandling;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace LiveLinkForRevitUtils.AssocHandling
{
    public class AssocHandler
    {
        /// <summary>
        /// Holds one AssocSettings per handler id for the whole process; entries are created lazily
        /// by CurrentAssocSettings and are only renamed or removed through the two helper methods
        /// below.
        /// </summary>
        public static Dictionary<string, AssocSettings> AssocSettings = new Dictionary<string, AssocSettings>();
        
        public static IVersionHandler VersionHandler
        {
            get;
            set;
        }

        public static ILogger Logger
        {
            get;
            set;
        } 
  
        public static Dictionary<string, Configuration> Configurations
        {
            get { return CurrentAssocSettings.Configurations; }
            set { CurrentAssocSettings.Configurations = value; }
        }
       
        public static SpatialElementsBoundaryAdjacency SpatialElementBoundaryAdjacency
        {
            get { return CurrentAssocSettings.SpatialElementBoundaryAdjacency; }
            set { CurrentAssocSettings.SpatialElementBoundaryAdjacency = value; }
        }

        public static Dictionary<string, SpatialElementAssocInfo> SpatialElementAssocInfos
        {
            get { return CurrentAssocSettings.SpatialElementAssocInfos; }
        }

        public static Dictionary<string, EnergySurfaceAssocInfo> EnergySurfaceAssocInfos
        {
            get { return CurrentAssocSettings.EnergySurfaceAssocInfos; }
        }

        public static Dictionary<string, SurfaceAssocInfo> SurfaceAssocInfos
        {
            get { return CurrentAssocSettings.SurfaceAssocInfos; }
        }

        public static Dictionary<string, EnergyOpeningAssocInfo> EnergyOpeningAssocInfos
        {
            get { return CurrentAssocSettings.EnergyOpeningAssocInfos; }
        }
       
        public static Dictionary<string, ElementAssocInfo> ElementAssocInfos
        {
            get { return CurrentAssocSettings.ElementAssocInfos; }
        }

        public static XDocument XMLAssocInformation
        {
            get { return CurrentAssocSettings.XMLAssocInformation; }
            set { CurrentAssocSettings.XMLAssocInformation = value; }
        }
        
        public static DateTime LastSynchronization
        {
            get { return CurrentAssocSettings.LastSynchronization; }
            set { CurrentAssocSettings.LastSynchronization = value; }
        }

        public static BIMChangeHandler BIMChangeHandler
        {
            get { return CurrentAssocSettings.BIMChangeHandler; }
        }

        /// <summary>
        /// UpdateSettingsIdentifier does not change this id, so renaming the current entry and then
        /// touching any forwarding member creates a fresh empty entry under the old id unless this
        /// property is updated as well.
        /// </summary>
        public static string CurrentAssocHandlerId { get; set; }
        
        /// <summary>
        /// Moves the same settings instance to newId; a missing oldId is ignored, while an existing
        /// newId, including newId equal to oldId, makes Dictionary.Add throw before anything is
        /// removed.
        /// </summary>
        public static void UpdateSettingsIdentifier(string oldId, string newId)
        {
            if (AssocSettings.ContainsKey(oldId))
            {
                AssocSettings.Add(newId, AssocSettings[oldId]);
                AssocSettings.Remove(oldId);
            }
        }

        public static void RemoveSettings(string id)
        {
            if (AssocSettings.ContainsKey(id))
            {
                AssocSettings.Remove(id);
            }
        }

        /// <summary>
        /// Looks up the entry for CurrentAssocHandlerId, first adding a new AssocSettings built
        /// from the current static VersionHandler and Logger if none exists; a null id makes the
        /// dictionary lookup throw.
        /// </summary>
        private static AssocSettings CurrentAssocSettings 
        {
            get
            {
                if (!AssocSettings.ContainsKey(CurrentAssocHandlerId))
                {
                    AssocSettings.Add(CurrentAssocHandlerId, new AssocSettings(VersionHandler, Logger));
                }
                return AssocSettings[CurrentAssocHandlerId];
            }
        }

        public static void InititializeFaceLabelCounter(int labelValue)
        {
            CurrentAssocSettings.InititializeFaceLabelCounter(labelValue);
        }

        public static void Reset()
        {
            CurrentAssocSettings.Reset();            
        }
        
        /// <summary>
        /// Pre-increments the stored counter, so after InititializeFaceLabelCounter(5) the first
        /// call stores and returns 6, the next 7.
        /// </summary>
        public static int GetNewFaceLabelValue()
        {
            return ++CurrentAssocSettings.FaceLabelCounter;
        }

        public static void CreateXmlAssocInformation()
        {
            try
            {
                CurrentAssocSettings.CreateXmlAssocInformation();
            }
            catch(Exception e)
            {
                Logger.LogException(e);
            } 
        }
        
        public static XElement CreateConfigurationSettingsXml(Dictionary<string, Configuration> configurations, IVersionHandler versionHandler)
        {
            return CurrentAssocSettings.CreateConfigurationSettingsXml(configurations);
        }

        public static XElement GetDefaultConfiguration()
        {
            return CurrentAssocSettings.GetDefaultConfiguration();
        }
    } 
}
