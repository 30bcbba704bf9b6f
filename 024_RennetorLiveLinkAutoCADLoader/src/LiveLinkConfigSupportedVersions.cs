/*
 * Reads version lists from the application configuration. The section exposes one Versions
 * collection; the collection creates a VersionElement for each entry and keys it by that element's
 * required Version string.
 */
namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using System.Configuration;

	/// <summary>
	/// A configuration section listing versions, e.g. LiveLink.SupportedAutoCAD and LiveLink.SupportedRennetor:
	/// &lt;Versions&gt;&lt;add Version="5.0" /&gt;&lt;/Versions&gt;
	/// </summary>
	public class LiveLinkConfigSupportedVersions : ConfigurationSection
	{
		[ConfigurationProperty("Versions")]
		[ConfigurationCollection(typeof(VersionElement))]
		public VersionElementCollection Versions
		{
			get { return (VersionElementCollection)this["Versions"]; }
		}
	}

	public class VersionElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new VersionElement();
		}

		/// <summary>
		/// The key is the Version attribute, which VersionElement marks with IsKey, so entries are
		/// told apart by their version text alone.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((VersionElement)element).Version;
		}
	}

	public class VersionElement : ConfigurationElement
	{
		[ConfigurationProperty("Version", IsRequired = true, IsKey = true)]
		public string Version
		{
			get { return (string)this["Version"]; }
		}
	}
}
