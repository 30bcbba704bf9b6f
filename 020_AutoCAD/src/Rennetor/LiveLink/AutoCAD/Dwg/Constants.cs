/*
 * Reads this assembly's own configuration file into read-only settings for the sync marker, backup
 * path, partial menu and logging level. Each new instance reopens the file and, as a side effect,
 * sets the shared operations log's output level and logs whether the partial menu file exists.
 * LoadPartialMenuFile is true only when that file exists and its setting says True.
 */
using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Enums;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System;
using System.Configuration;
using System.IO;

namespace Rennetor.LiveLink.AutoCAD.Dwg
{
    public sealed class Constants
    {
        public string RennetorParameterSynchronizationMarker { get; private set; }

        public string BackupFilePath { get; private set; }

        public string PartialMenuFile { get; private set; }
        public bool LoadPartialMenuFile { get; private set; }
        public LoggingOutput LoggingOutputLevel { get; private set; }

        private IOperationsLog _OperationsLog = OperationsLog.Instance;

        public Constants()
        {
            Configuration config = null;
            // OpenExeConfiguration with this path reads the .config file that sits next to the
            // assembly.
            string location = GetType().Assembly.Location;
            // Any failure while opening the configuration propagates to the caller.
            try
            {
                config = ConfigurationManager.OpenExeConfiguration(location);
            }
            catch (Exception)
            {
                throw;
            }
            if (config != null)
            {
                RennetorParameterSynchronizationMarker = GetAppSetting(config, "RennetorParameterSynchronizationMarker");
                // GetAppSetting never returns null, so ExpandEnvironmentVariables always gets a
                // string; %NAME% parts are replaced from the environment.
                BackupFilePath = Environment.ExpandEnvironmentVariables(GetAppSetting(config, "BackupFilePath"));
                PartialMenuFile = Environment.ExpandEnvironmentVariables(GetAppSetting(config, "PartialMenuFile"));
                string loggingValue = GetAppSetting(config, "Logging");
                LoggingOutputLevel = LoggingOutput.None;
                // Matching ignores case: "Trace" gives Trace, and any unknown or missing value
                // leaves None.
                if (loggingValue.ToLowerInvariant().Equals("debug")) { LoggingOutputLevel = LoggingOutput.Debug; }
                if (loggingValue.ToLowerInvariant().Equals("trace")) { LoggingOutputLevel = LoggingOutput.Trace; }
                if (loggingValue.ToLowerInvariant().Equals("file")) { LoggingOutputLevel = LoggingOutput.File; }
                // Every new instance overwrites the shared log's output level.
                _OperationsLog.Output = LoggingOutputLevel;
                string menuFileMessage = "cannot find cuix file";
                LoadPartialMenuFile = false;
                // The setting is read only when the file exists, e.g. a setting of "true" with no
                // file still yields false.
                if (System.IO.File.Exists(PartialMenuFile))
                {
                    menuFileMessage = "dwg.. found cuix file";
                    if (String.Equals(GetAppSetting(config, "LoadPartialMenuFile"), "True", StringComparison.OrdinalIgnoreCase))
                    { LoadPartialMenuFile = true; }
                }
                _OperationsLog.AddToLog(menuFileMessage);
            }
        }

        /// <summary>
        /// Returns String.Empty for a missing key or an empty value, so callers need no null
        /// checks.
        /// </summary>
        string GetAppSetting(Configuration config, string key)
        {
            KeyValueConfigurationElement element = config.AppSettings.Settings[key];
            if (null != element)
            {
                string value = element.Value;
                if (!String.IsNullOrEmpty(value))
                    return value;
            }
            return String.Empty;
        }        
    }
}
