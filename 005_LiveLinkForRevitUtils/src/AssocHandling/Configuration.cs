/*
 * Holds one named synchronization configuration and converts it to and from XML. Instances come
 * either from the two factory methods, which use the private constructor and supply default
 * settings and synchronization options, or from the XElement constructor, which reads back what
 * GetConfigurationXml writes. Id can only be assigned inside the class, so it is always the
 * generated GUID, the fixed default id or the value read from XML.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace LiveLinkForRevitUtils.AssocHandling
{
    public class Configuration : IConfiguration
    {
        public static readonly string StringForConfiguration = "Configuration";
        public static readonly string StringForConfigurations = "Configurations";
        public static readonly string StringForConfigurationSettings = "ConfigurationSettings";
        public static readonly string StringForName = "Name";
        public static readonly string StringForId = "Id";
        public static readonly string StringForSelected = "Selected";
        /// <summary>
        /// Fixed id for the configuration built by CreateDefaultConfiguration, so that
        /// configuration gets the same Id every time, unlike CreateConfiguration, which draws a new
        /// GUID on each call.
        /// </summary>
        public static readonly string DefaultConfigurationId = "DEA3A18F-B418-4B88-9052-77F7E02A828D";
        private SpatialElementsBoundaryAdjacency spatialElementBoundaryAdjacency;

        public SynchronizationOptions SynchronizationOptions { get; set; }
        public string Id { get; private set; }
        public string Name { get; set; }
        public bool Selected { get; set; }
        public SpatialElementsBoundaryAdjacency SpatialElementBoundaryAdjacency { get { return spatialElementBoundaryAdjacency; } set { spatialElementBoundaryAdjacency = value; } }
        
        public static Configuration CreateConfiguration(string name, bool selected)
        {
            Configuration configuration = new Configuration
            {
                Name = name,
                Selected = selected,
                Id = Guid.NewGuid().ToString(),
                SynchronizationOptions = new SynchronizationOptions(true, false,null),
                Settings = ConfigurationSettings.CreateDefaultSettings()
               };
            return configuration;
        }

        public static Configuration CreateDefaultConfiguration()
        {
            Configuration configuration = new Configuration
            {
                Name = "Configuration 1",
                Selected = true,
                Id = DefaultConfigurationId,
                SynchronizationOptions = new SynchronizationOptions(true, false, null),
                Settings = ConfigurationSettings.CreateDefaultSettings()
            };
            return configuration;
        }

        /// <summary>
        /// Name, Selected and Id must be present, because their Value is read without a null check.
        /// Selected must hold text that bool.Parse accepts, such as the "true" or "false" that
        /// GetConfigurationXml writes.
        /// </summary>
        public Configuration(XElement configuration)
        {
            Name = configuration.Element(StringForName).Value;
            Selected = bool.Parse(configuration.Element(StringForSelected).Value);
            Id = configuration.Element(StringForId).Value;
            // Settings start as defaults and are overlaid only when a ConfigurationSettings child
            // exists, so XML without that child yields default settings.
            Settings = ConfigurationSettings.CreateDefaultSettings();
            var elem = configuration.Element(StringForConfigurationSettings);
            if (elem != null)
            {
                Settings.FromXml(elem);
            }
            this.SynchronizationOptions = new SynchronizationOptions(configuration.Element(LiveLinkForRevitUtils.SynchronizationOptions.StringForSynchronizationOptions));
        }

        private Configuration()
        {
        }

        /// <summary>
        /// Parameter groups are joined by Aggregate with an empty seed, so each value gets a
        /// leading semicolon: groups A and B become ";A;B", and an empty list becomes an empty
        /// string.
        /// </summary>
        public XElement GetConfigurationXml()
        {
            var configurationXml = new XElement(StringForConfiguration,
                new XElement(StringForName, Name),
                new XElement(StringForId, Id),
                new XElement(StringForSelected, Selected),
                Settings.ToXml(),
                new XElement(LiveLinkForRevitUtils.SynchronizationOptions.StringForSynchronizationOptions, new XElement(LiveLinkForRevitUtils.SynchronizationOptions.StringForParameterGroupsToInclude, SynchronizationOptions.ParameterGroupsToInclude.Aggregate("", (values, next) => String.Format("{0};{1}", values, next)))));
            return configurationXml;
        }

        public ConfigurationSettings Settings { get; set; }
    }
}
