/*
 * Describes the plugin archives that hold localized property files and loads those files into
 * cached dictionaries. The static constructor reads resource.def and error.def from <cs
 * root>/data/locale into ResourceBundles and ErrorBundles, one bundle per "plugin, path" line.
 * GetLocalePath names the file inside the archive for FlLocale's unpacking. GetDictionary later
 * parses the unpacked copy under the locale root and caches it for the whole process by bundle and
 * locale.
 */
using Rennetor.Logging;
using Rennetor.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Util
{
    class LocaleBundle
    {
        /** Pattern used to unescape unicode characters. */
        private static Regex unescapeRegex = new Regex("\\\\[uU]([0-9A-F]{4})", RegexOptions.IgnoreCase);
        /** Global dictinonary cache. */
        private static Dictionary<string, Dictionary<string, string>> dictionaryCache = new Dictionary<string, Dictionary<string, string>>();
        /**
         * Initialize static definitions.
         */
        static LocaleBundle()
        {
            string defPath = SystemUtil.GetCsRoot() + Path.DirectorySeparatorChar + "data" + Path.DirectorySeparatorChar
                                                    + "locale" + Path.DirectorySeparatorChar + "resource.def";
            ResourceBundles = new List<LocaleBundle>();
            // A missing definition file is only logged and leaves its list empty.
            ReadBundles(defPath, ResourceBundles);

            defPath = SystemUtil.GetCsRoot() + Path.DirectorySeparatorChar + "data" + Path.DirectorySeparatorChar
                                             + "locale" + Path.DirectorySeparatorChar + "error.def";
            ErrorBundles = new List<LocaleBundle>();
            ReadBundles(defPath, ErrorBundles);
        }
        private static void ReadBundles(string defFilePath, List<LocaleBundle> definitions)
        {
            if (!File.Exists(defFilePath))
            {
                Logger.Log("Local resource definition file is missing: " + defFilePath);
                return;
            }
            try
            {
                foreach (string l in File.ReadAllLines(defFilePath))
                {
                    // Only lines containing a comma become bundles: the text before the first
                    // comma is the plugin archive name and the rest is the path inside it.
                    if (!l.StartsWith("#"))
                    {
                        int comma = l.IndexOf(',');
                        if (comma >= 0)
                        {
                            LocaleBundle bundle = new LocaleBundle();                            
                            bundle.PluginName = l.Substring(0, comma).Trim();
                            // The short name drops a fixed package prefix and version suffix, and
                            // it names the subdirectory of the locale root that holds this
                            // bundle's files.
                            bundle.PluginShortName = bundle.PluginName.Replace("com.rennetor.", "").Replace("_1.0.0.jar", "");
                            bundle.PathName = l.Substring(comma + 1).Trim();
                            definitions.Add(bundle);
                        }
                    }
                }
            }
            catch (IOException e)
            {
                Logger.Log("Failed to load locale definition file '" + defFilePath + "':  " + e.Message);
            }
        }

        /** List of resource bundles. */
        public static List<LocaleBundle> ResourceBundles { get; protected set; }
        /** List of error resource bundles. */
        public static List<LocaleBundle> ErrorBundles { get; protected set; }
        public string PluginName { get; protected set; }
        public string PluginShortName { get; protected set; }
        private string PathName { get; set; }

        public string GetLocalePath(String locale)
        {
            // For example, PathName "res/messages" with "fr_FR" gives
            // "res/messages_fr_FR.properties".
            return PathName + "_" + locale + ".properties";
        }

        public string GetLocaleFileName(String locale)
        {
            return Path.GetFileName(GetLocalePath(locale));
        }

        private string GetUniqueTag()
        {
            return PluginShortName + "_" + PathName;
        }

        public Dictionary<string, string> GetDictionary(string locale)
        {
            // Cache entries are never removed, so a dictionary built while its file was absent
            // stays empty for the rest of the process.
            string tag = GetUniqueTag() + "_" + locale;
            if (!dictionaryCache.ContainsKey(tag)) {
                dictionaryCache.Add(tag, CreateDictonary(locale));
            }
            return dictionaryCache[tag];
        }

        private Dictionary<string, string> CreateDictonary(String locale)
        {
            string localeRoot = SystemUtil.GetLocaleRoot();
            string localeFile = Path.Combine(localeRoot, PluginShortName, GetLocaleFileName(locale));
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (File.Exists(localeFile))
            {
                try
                {
                    foreach (string l in File.ReadAllLines(localeFile, Encoding.GetEncoding("ISO-8859-1")))
                    {
                        if (!l.StartsWith("#"))
                        {
                            int equal = l.IndexOf('=');
                            if (equal >= 0)
                            {
                                string key = l.Substring(0, equal).Trim();
                                string value = Unescape(l.Substring(equal+1)).Trim();
                                // The first definition of a key wins; later duplicates are only
                                // logged, and only in develop mode.
                                if (!dict.ContainsKey(key))
                                {
                                    dict.Add(key, value);
                                }
                                else if (SystemUtil.IsDevelop())
                                {
                                    Logger.Log("Duplicated resource (" + locale + "): " + key);
                                }
                            }
                        }
                    }
                }
                catch (IOException e)
                {
                    Logger.Log("Failed to read locale file '" + localeFile + "':  " + e.Message);
                }
            }
            return dict;
        }

        private string Unescape(string line)
        {
            return unescapeRegex.Replace(line, match =>
                ((char)Int32.Parse(match.Groups[1].Value, NumberStyles.HexNumber)).ToString());
        }
    }
}
