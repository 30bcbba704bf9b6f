/*
 * Holds the settings for one synchronization run, and loads a default settings element from an XML
 * resource embedded in the assembly. An instance is built either from flags, with fixed defaults
 * for the geometry options, or from an XML element whose semicolon-separated
 * ParameterGroupsToInclude text becomes a list. The default element is read once and cached in a
 * static field. The flag constructor builds MappingOutput from the static ExportFolder, so
 * ExportFolder must be set before that constructor runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace LiveLinkForRevitUtils
{
    public class SynchronizationOptions
    {
        public static readonly string StringForSynchronizationOptions = "SynchronizationOptions";
        public static readonly string StringForParameterGroupsToInclude = "ParameterGroupsToInclude";

        /// <summary>
        /// Shared by all instances and read only when the flag constructor runs, so changing it
        /// later leaves existing MappingOutput values unchanged. While it is empty, Path.Combine
        /// yields the bare relative name "energyMapping.xml".
        /// </summary>
        public static string ExportFolder = string.Empty;
        public bool ExportEnergyAnalys { get; private set; }
        public bool ExportMapping { get; private set; }
        public String MappingOutput { get; private set; }
        public bool ExportMullions { get; set; }
        public bool IncludeShadingSurfaces { get; set; }
        public bool SimplyCurtainSystems { get; set; }
        public Tier Tier { get; set; }

        public bool SynchronizeMaterialSelections { get; set; }
        public bool SynchronizeElementTypeSelections { get; set; }

        public List<string> ParameterGroupsToInclude { get; set; }
        
        /// <summary>
        /// Flag-based construction gives Tier SecondLevel and an empty ParameterGroupsToInclude
        /// list.
        /// </summary>
        public SynchronizationOptions(bool exportEnergyAnalys, bool exportMapping = false, List<string> spatialElementsFilterUniqueIds = null)
        {
            ParameterGroupsToInclude = new List<string>();

            this.ExportEnergyAnalys = exportEnergyAnalys;
            this.ExportMapping = exportMapping;
            // For example, with ExportFolder "C:\out" this gives "C:\out\energyMapping.xml".
            this.MappingOutput = Path.Combine(ExportFolder, "energyMapping.xml");
            
            
            this.Tier = global::LiveLinkForRevitUtils.Tier.SecondLevel;

            this.ExportMullions = false;
            this.IncludeShadingSurfaces = true;
            this.SimplyCurtainSystems = true;
        }

        /// <summary>
        /// Requires a ParameterGroupsToInclude child element, because its Value is read directly.
        /// ExportEnergyAnalys and MappingOutput are not assigned here, so they keep their defaults
        /// of false and null, and Tier is Final.
        /// </summary>
        public SynchronizationOptions(XElement synchronizationOptions)
        {
            ParameterGroupsToInclude = new List<string>();

            var parameterGroups = synchronizationOptions.Element(StringForParameterGroupsToInclude).Value;
            // Empty pieces are dropped and duplicates are kept: "A;;B;A" gives A, B, A.
            foreach (var parameterGroup in parameterGroups.Split(new String[] {";"}, StringSplitOptions.RemoveEmptyEntries))
            {
                ParameterGroupsToInclude.Add(parameterGroup);
            }

            this.ExportMapping = false;

            this.Tier = global::LiveLinkForRevitUtils.Tier.Final;
            this.ExportMullions = false;
            this.IncludeShadingSurfaces = true;
            this.SimplyCurtainSystems = true;
        }

        /// <summary>
        /// Cache for GetDefaultSynchronizationOptions; it stays null when the resource or element
        /// is not found.
        /// </summary>
        private static XElement defaultSynchronizationOptions;

        /// <summary>
        /// Retrieves the default synchronization options from the embedded XML resource
        /// </summary>
        /// <returns>Default synchronization options are returned within an XElement</returns>
        public static XElement GetDefaultSynchronizationOptions()
        {
            // Because a failed lookup leaves the cache null, the search runs again on the next
            // call, and the method returns null.
            if (defaultSynchronizationOptions == null)
            {
                // Resource names are matched by a case-insensitive suffix, and the first match is
                // used.
                var assocInformationFilePath = Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(n => n.EndsWith("XMLAssocInformation.xml", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

                if (assocInformationFilePath != null)
                {
                    using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(assocInformationFilePath))
                    {
                        XDocument dataXDocument = XDocument.Load(stream);
                        // Takes the first SynchronizationOptions element at any depth of the
                        // document, not only at the root.
                        defaultSynchronizationOptions = dataXDocument.Descendants(StringForSynchronizationOptions).FirstOrDefault();
                    }
                }

            }

            return defaultSynchronizationOptions;
        }
    }
}
