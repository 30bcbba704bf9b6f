/*
 * Static read-only strings naming the XML nodes for configurations, configuration settings, names,
 * ids and selection, so configuration XML code can share one spelling of each.
 */
namespace LiveLinkForRevitUtils.AssocHandling
{
    public class XmlNodeStringDefinitions
    {
        #region General Strings

        public static readonly string StringForConfigurations = "Configurations";

        public static readonly string StringForConfigurationSettings = "ConfigurationSettings";

        public static readonly string StringForName = "Name";

        public static readonly string StringForId = "Id";

        public static readonly string StringForSelected = "Selected";

        #endregion
    }
}
