/*
 * Loads the supported AutoCAD and Rennetor version lists, when an instance is created, from the
 * configuration file that belongs to this assembly.
 */
namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using System.Collections.Generic;
	using System.Configuration;
	using Rennetor.LiveLink.AutoCAD.Interfaces;
	
	public sealed class Constants
	{
		private ILog _BootLog = BootLog.Instance;

		public List<string> SupportedAutoCadVersions { get; private set; }
		public List<string> SupportedRennetorVersions { get; private set; }

		public Constants()
		{
            Configuration config = null;
			
			var location = GetType().Assembly.Location;
			
            try
            {
                // Passing the assembly path opens that path plus ".config". A malformed file
                // throws ConfigurationErrorsException, which is rethrown below with the location
                // attached in Data so the caller can tell which file failed.
                config = ConfigurationManager.OpenExeConfiguration(location);

                if (config != null)
                {
					SupportedAutoCadVersions = GetAppSetting("LiveLink.SupportedAutoCAD",config);
					SupportedRennetorVersions = GetAppSetting("LiveLink.SupportedRennetor", config);
                }
            }
            catch (ConfigurationErrorsException cee)
            {
                cee.Data.Add("location",location);
                throw;
            }
		}
		
        List<string> GetAppSetting(string sectionName, Configuration config)
        {
            List<string> result = null;	
			
            var versions = (LiveLinkConfigSupportedVersions)config.GetSection(sectionName);
			
            _BootLog.AddToLog(string.Format("GetAppSetting section name {0}", sectionName));

            // A section absent from the file yields null, so the matching property stays null
            // rather than an empty list; otherwise entries keep file order.
            if (versions != null)
            {
                result = new List<string>();

                foreach(VersionElement ve in versions.Versions)
                {
                    _BootLog.AddToLog(string.Format("adding new item: {0}", ve.Version));
                    result.Add(ve.Version);
                }
            }

            return result;
        }
	}
}
