/*
 * Reads the bridge connection settings from the configuration file of the assembly holding this
 * type, and exposes a culture-invariant number format. The constructor loads BaseAddress, EndPoint
 * and ExposeMetaData once. Missing or empty keys become empty strings.
 */
using System;
using System.Reflection;
using System.Configuration;
using System.Globalization;


namespace Rennetor.LiveLink.AutoCAD
{
    public sealed class Constants
    {
        #region Public Properties

        /// <summary>
        /// Built fresh from the invariant culture on each read, so the decimal separator is always
        /// "." whatever the thread culture.
        /// </summary>
        public NumberFormatInfo InvariantNumberFormat
        {
            // we should not try to set it as it has to always be the same
            get{ return CultureInfo.InvariantCulture.NumberFormat;}
        }

        // Base Address and endpoint are for accessing the .NET WCF bridge.
        public string BaseAddress
        {
            get;
            private set;
        }

        public string EndPoint
        {
            get;
            private set;
        }

        

        public bool ExposeMetaData
        {
            get;
            private set;
        }

        #endregion

        public Constants()
        {
            Configuration rootWebConfig = null;
            string assemblyfullpath = this.GetType().Assembly.Location;
            try
            {
                // Any failure opening the configuration reaches the caller unchanged.
                rootWebConfig = ConfigurationManager.OpenExeConfiguration(assemblyfullpath);
            }
            catch (Exception)
            {
                throw;
            }

            if (rootWebConfig != null)
            {
                BaseAddress = GetAppSetting(rootWebConfig, "BaseAddress");
                EndPoint = GetAppSetting(rootWebConfig, "EndPoint");

                string exposeMetaData = GetAppSetting(rootWebConfig, "ExposeMetaData");
                ExposeMetaData = false;

                // " True " becomes "TRUE" and sets the flag, while an unset key gives "" and
                // leaves it false.
                if (string.Equals(exposeMetaData.ToUpper().Trim(), "TRUE"))
                {
                    ExposeMetaData = true;
                }
            }
        }

        #region Private helper Methods
        /// <summary>
        /// Returns an empty string, never null, when the key is absent or its value is empty.
        /// </summary>
        private string GetAppSetting(Configuration config, string key)
        {
            KeyValueConfigurationElement element = config.AppSettings.Settings[key];
            if (element != null)
            {
                string value = element.Value;
                if (!string.IsNullOrEmpty(value))
                    return value;
            }
            return string.Empty;
        }

        #endregion
    }
}
