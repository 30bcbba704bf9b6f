/*
 * Loads preferences from up to three property files into NameToValue during construction: the user
 * file, the installation defaults and the installation security file. Installation defaults are
 * used when there is no user file, or when the installer uuid differs. Security values are applied
 * last, so they override both. Contents and InstContents keep the raw lines of the user and
 * installation files.
 */
using Rennetor.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Rennetor.Util
{
    public class LightweightPreferences
    {
        /// <summary>
        /// The merged result, readable as soon as construction returns; FlLocale reads the language
        /// preference from it.
        /// </summary>
        public Dictionary<string, string> NameToValue = new Dictionary<string, string>();
        public IList<string> Contents = new List<string>();
        public IList<string> InstContents = new List<string>();

        public LightweightPreferences()
        {
            this.ReadPrefsFile();
        }

        private void ReadPrefsFile()
        {
            string prefsFilename = SystemUtil.GetPreferencesFilename();
            bool haveUserPrefs = ReadPrefsFile(prefsFilename, ref NameToValue, ref Contents);
            string instPrefsFilename = Path.Combine(SystemUtil.GetCsRoot(), SystemUtil.GetInstallDefaultPrefsFileName());
            Dictionary<string, string> instNtv = new Dictionary<string, string>();
            bool haveInstPrefs = ReadPrefsFile(instPrefsFilename, ref instNtv, ref InstContents);
            // Without a user file the defaults map replaces NameToValue wholesale, while Contents
            // stays empty.
            if (!haveUserPrefs)
            {
                if (haveInstPrefs)
                {
                    NameToValue = instNtv;
                }
            }
            else
            {
                if (haveInstPrefs)
                {
                    // reinstalled or downgraded, reset preferences to the installed defaults
                    string uuidPropName = "installer.installer.uuid";
                    string uuid;
                    NameToValue.TryGetValue(uuidPropName, out uuid);
                    string instUuid;
                    instNtv.TryGetValue(uuidPropName, out instUuid);
                    // The uuids also differ when only one file defines the key; default values
                    // then overwrite matching keys, and keys found only in the user file survive.
                    if (uuid != instUuid)
                    {
                        foreach (KeyValuePair<string, string> kvp in instNtv)
                        {
                            NameToValue[kvp.Key] = kvp.Value;
                        }
                    }
                }
            }

            string securityPrefsFile = SystemUtil.GetInstallSecurityPrefsFile();
            Dictionary<string, string> secNtv = new Dictionary<string, string>();
            IList<string> secContents = new List<string>();
            bool haveSecPrefs = ReadPrefsFile(securityPrefsFile, ref secNtv, ref secContents);
            if (haveSecPrefs)
            {
                foreach (KeyValuePair<string, string> kvp in secNtv)
                {
                    NameToValue[kvp.Key] = kvp.Value;
                }
            }
        }

        /// <summary>
        /// Skips lines starting with '#' and lines without '='; the key is everything before the
        /// first '=' (untrimmed) and the value is the rest with backslash escapes collapsed, so
        /// "a\=b\\c" becomes "a=b\c". Later duplicates overwrite earlier ones. A missing file or an
        /// IOException returns false, and since ReadAllLines reads the whole file before the loop,
        /// a failed read adds nothing.
        /// </summary>
        private static bool ReadPrefsFile(string prefsFile, ref Dictionary<string, string> nameToValue, 
            ref IList<string> contents)
        {
            if (!File.Exists(prefsFile))
            {
                return false;
            }
            Regex quotedRegex = new Regex("\\\\(.)");
            try
            {
                foreach (string l in File.ReadAllLines(prefsFile))
                {
                    contents.Add(l);
                    if (!l.StartsWith("#"))
                    {
                        int equal = l.IndexOf('=');
                        if (equal >= 0)
                        {
                            String k = l.Substring(0, equal);
                            string v = l.Substring(equal + 1);
                            v = quotedRegex.Replace(v, "$1");
                            nameToValue[k] = v;
                        }
                    }
                }
            }
            catch (IOException e)
            {
                Logger.Log("Failed to load preference file '" + prefsFile + "':  " + e.Message);
                return false;
            }
            return true;
        }
    }
}
