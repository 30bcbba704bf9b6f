/*
 * Translates lookup keys into text for one process-wide locale. When the type loads, create picks
 * the locale from the cs.locale system property, then from the stored preference, then falls back
 * to en_US. It then unpacks the locale property files from the plugin archives and builds the
 * single instance, which loads one dictionary per bundle. Keys may carry '#' parameters and '@'
 * appended keys. lookupString strips these, searches the dictionaries in order and falls back to
 * the key itself. It then substitutes the parameters, appends recursively translated pieces and,
 * only for en_US, applies title capitalization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Rennetor.Logging;
using Util;

namespace Rennetor.Util
{
    /// <summary>
    /// All public members are static and delegate to the single flLocale instance, which holds the
    /// current locale and its dictionaries; setLocale swaps those dictionaries in place rather than
    /// creating a new instance.
    /// </summary>
    public class FlLocale
    {
        /// <summary>
        /// Index 2 (en_US) is the fallback returned by getDefaultLocale; a locale outside this list
        /// coming from the system property or the preference is replaced by it.
        /// </summary>
        public static readonly string[] AllLocales = { "zh_CN", "zh_TW", "en_US", "fr_FR", "de_DE", "it_IT", "ja_JP", "ko_KR", "es_ES", "sv_SE", "pt_PT", "nl_NL", "hi_IN" };
        /// <summary>
        /// Consulted by create only when the cs.locale system property does not name a listed
        /// locale.
        /// </summary>
        public static readonly string LocalPreferenceKey = "general.language.language";
        /** Tag used in definitions to avoid automatic capitalization. */
        public static readonly String TRANSLATE_TAG = "$TRANSLATE$";
        /** Searches for parameters. */
        private static readonly Regex paramPattern = new Regex("[#][^#]*");
        /** Searches for appends. */
        private static readonly Regex appendPattern = new Regex("[@][^@]*");
        /** Used to find words in title capitalize. */
        private static readonly Regex capitalizePattern = new Regex("[\\s-/\\(]");
        /** The global instance. */
        private static readonly FlLocale flLocale = create();
        /** Only unpack from jar file once */
        private static bool isResourcesUnPacked = false;
        /** extract capitalization option */
        private enum Capitalize { NEVER, BEFOREPARAMETERS, AFTERPARAMETERS };


        /** The current locale. */
        private string locale;
        /** Whether locale is English, only then do we use title capitalization. */
        private bool useTitleCapitalization;
        /// <summary>
        /// Tokens that doCapitalize leaves alone unless they come first or last; matched
        /// case-sensitively against the exact token.
        /// </summary>
        private List<string> nonCapital = new List<string>();
        /// <summary>
        /// Resource-bundle dictionaries followed by error-bundle dictionaries; because they are
        /// searched in this order, a key defined in both resolves to the resource value.
        /// </summary>
        private List<Dictionary<string, string>> allDicts = new List<Dictionary<string, string>>();
        /// <summary>
        /// Resource-bundle dictionaries only, searched by lookups that exclude error bundles.
        /// </summary>
        private List<Dictionary<string, string>> resourceDicts = new List<Dictionary<string, string>>();
        private FlLocale(string locale)
        {
            initNonCapital();
            // this.locale is still null here, so doSetLocale always loads the dictionaries on
            // construction.
            doSetLocale(locale);
        }

        private static FlLocale create(string locale)
        {
            return new FlLocale(locale);
        }

        private static FlLocale create()
        {
            // Precedence is the cs.locale system property, then the general.language.language
            // preference, then en_US; a preference value that is not in AllLocales is logged and
            // replaced.
            string locale = SystemUtil.GetProperty("cs.locale");
            if (!AllLocales.Contains(locale)) 
            {
                LightweightPreferences pm = new LightweightPreferences();
                string prefName = LocalPreferenceKey;
                if (!pm.NameToValue.TryGetValue(prefName, out locale))
                {
                    locale = getDefaultLocale();
                }
                if (!AllLocales.Contains(locale))
                {
                    Logger.Log("Unknown locale: " + locale);
                    locale = getDefaultLocale();
                }
            }
            // Unpacking has to come before construction, because the constructor builds
            // dictionaries from the unpacked files and LocaleBundle caches them for the life of
            // the process.
            UnpackResources();
            return create(locale);
        }
        private static string getDefaultLocale()
        {
            return AllLocales[2];
        }

        /// <summary>
        /// The flag makes repeated calls cheap; it is set only after both bundle lists have
        /// unpacked without an exception.
        /// </summary>
        public static void UnpackResources()
        {
            if (isResourcesUnPacked) return;
            string locRoot = SystemUtil.GetLocaleRoot();
            string jarRoot = SystemUtil.GetCsRoot() + "/plugins";
            doUnpackResources(locRoot, jarRoot, LocaleBundle.ResourceBundles);
            doUnpackResources(locRoot, jarRoot, LocaleBundle.ErrorBundles);
            isResourcesUnPacked = true;
        }
        private static void doUnpackResources(string localeRoot, string jarRoot, List<LocaleBundle> bundles)
        {

            // For each bundle whose plugin archive exists under <cs root>/plugins, every locale's
            // properties path is extracted into <locale root>/<short name>; a missing archive is
            // skipped and logged only in develop mode.
            foreach (LocaleBundle lb in bundles)
            {
                string jarFilename = jarRoot + "/" + lb.PluginName;
                if (File.Exists(jarFilename))
                {
                    string q = localeRoot + "/" + lb.PluginShortName;
                    foreach (string locale in AllLocales)
                    {
                        // Any nonzero code from ResourceUnpacker (for example 200 for a missing
                        // archive) aborts with CsException; bundles handled earlier remain
                        // unpacked and isResourcesUnPacked stays false.
                        int error = ResourceUnpacker.CopyFromArchive(jarFilename, q, lb.GetLocalePath(locale), 0);
                        if (error != 0)
                        {
                            throw new CsException("Error when unpacking locale resources. Error code: " + error);
                        }
                    }
                }
                else
                {
                    if (SystemUtil.IsDevelop())
                    {
                        Logger.Log("Missing plugin when unpacking resources: " + jarFilename);
                    }
                }
            }
        }
        /**
         * Get the current locale.
         */
        public static string getLocale()
        {
            return flLocale.locale;
        }

        /**
         * Set the adapter's localisation locale.
         */
        public static void setLocale(string locale)
        {
            flLocale.doSetLocale(locale);
        }
        private void doSetLocale(string locale)
        {
            // Setting the same locale again does nothing; a change clears both lists and rebuilds
            // them from the LocaleBundle cache.
            if (this.locale == null || !this.locale.Equals(locale))
            {
                this.locale = locale;
                // Title capitalization and the uppercasing done by getUpperCaseString apply only
                // to en_US.
                useTitleCapitalization = locale.Equals("en_US");
                allDicts.Clear();
                resourceDicts.Clear();
                foreach (LocaleBundle bundle in LocaleBundle.ResourceBundles)
                {
                    // GetDictionary returns its cached instance, so both lists reference the same
                    // dictionary objects for each resource bundle.
                    allDicts.Add(bundle.GetDictionary(locale));
                    resourceDicts.Add(bundle.GetDictionary(locale));
                }
                foreach (LocaleBundle bundle in LocaleBundle.ErrorBundles)
                {
                    allDicts.Add(bundle.GetDictionary(locale));
                }
            }
        }

        /**
         * Look for a string and return the matching localized string, if any.
         *
         * @param searchedString
         * @return
         */
        public static string getString(string searchedString)
        {
            // The one-argument form, which getUpperCaseString also uses, is the only getString
            // that searches error bundles; it never capitalizes.
            return flLocale.lookupString(searchedString, true, true, Capitalize.NEVER);
        }

        /**
         * Get a translated string, with optional capitalization of certain words.
         *
         * @param searchedString
         * @param capitalize
         * @return
         */
        public static string getString(string searchedString, bool capitalize)
        {
            return getString(searchedString, capitalize, true);
        }

        /**
         * Get a translated string, with appended resources.
         * 
         * @param str to translate
         * @param capitalize whether to capitalize the string
         * @param capitalizeParameters whether to capitalize the parameters
         * @return translated string
         */
        public static string getString(string searchedString, bool capitalize, bool capitalizeParameters)
        {
            // BEFOREPARAMETERS capitalizes the translated text before '#' substitution, so
            // inserted values keep their case; AFTERPARAMETERS runs after parameters and appends
            // are inserted, so those get capitalized too.
            if (capitalize)
            {
                if (capitalizeParameters)
                {
                    return flLocale.lookupString(searchedString, false, true, Capitalize.AFTERPARAMETERS);
                }
                else
                {
                    return flLocale.lookupString(searchedString, false, true, Capitalize.BEFOREPARAMETERS);
                }
            }
            else
            {
                return flLocale.lookupString(searchedString, false, true, Capitalize.NEVER);
            }
        }

        /**
         * Convert a string to uppercase, respecting {@link #useTitleCapitalization}.
         */
        public static string getUpperCaseString(string str)
        {
            // Returns null only for null input; in locales other than en_US the translated text is
            // returned unchanged.
            string result = getString(str);
            if (result != null && flLocale.useTitleCapitalization)
            {
                // A fixed en-US culture without user overrides keeps the casing independent of the
                // machine's settings.
                result = result.ToUpper(new CultureInfo("en-US", false));
            }
            return result;
        }

        /**
         * Encode an argument.
         */
        public static string encode(string argument)
        {
            // Replaces '#' and '@' with their fullwidth forms, so an argument placed after a key
            // is not split into extra parameters or appends; insertParameters decodes it back when
            // substituting.
            return argument.Replace('#', '＃').Replace('@', '＠');
        }

        /**
         * Decode an argument.
         */
        public static string decode(string argument)
        {
            // Inverse of encode; fullwidth signs that were already in the original argument also
            // come back as ASCII.
            return argument.Replace('＃', '#').Replace('＠', '@');
        }

        public static void SetDefaultCulture(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentCulture = culture;

            // Hack: Thread.CurrentThread.CurrentCulture doesn't have any effect on default .Net formatting
            // so we need to set it explicitly
            Type type = typeof(CultureInfo);
            try
            {
                // The fields are private statics set through reflection; if the running runtime
                // has no such fields, InvokeMember throws and the empty catch leaves only the
                // thread culture changed.
                type.InvokeMember("s_userDefaultCulture", BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.Static, null, culture, new object[] { culture });
                type.InvokeMember("s_userDefaultUICulture", BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.Static, null, culture, new object[] { culture });
            }
            catch
            {
            }
        }
        /**
         * Capitalize a string
         */
        public static string capitalize(string searchedString)
        {
            // Returns the input unchanged unless the locale is en_US.
            return flLocale.doCapitalize(searchedString);
        }

        // Set non-capitalized words
        private void initNonCapital()
        {
            nonCapital.Add("a");
            nonCapital.Add("an");
            nonCapital.Add("at");
            nonCapital.Add("and");
            nonCapital.Add("but");
            nonCapital.Add("by");
            nonCapital.Add("dB");
            nonCapital.Add("for");
            nonCapital.Add("from");
            nonCapital.Add("in");
            nonCapital.Add("an");
            nonCapital.Add("near");
            nonCapital.Add("of");
            nonCapital.Add("off");
            nonCapital.Add("on");
            nonCapital.Add("or");
            nonCapital.Add("so");
            nonCapital.Add("the");
            nonCapital.Add("to");
            nonCapital.Add("vs");
            nonCapital.Add("with");
        }
        private string doCapitalize(string searchedString)
        {
            // Null input and non-English locales pass through unchanged.
            if (searchedString == null || !useTitleCapitalization)
            {
                return searchedString;
            }
            StringBuilder b = new StringBuilder();
            // Tokens alternate between text and single delimiter characters, so "save as the file"
            // becomes ["save"," ","as"," ","the"," ","file"] and then "Save As the File".
            string[] sa = SplitWithDelimeters(capitalizePattern, searchedString); // Include matched patterns in returned array.
            for (int i = 0; i < sa.Length; i++)
            {
                // The first token, the last token and any token not in nonCapital get an uppercase
                // first character; empty tokens from adjacent delimiters are skipped, and
                // delimiter tokens stay as they are because uppercasing a space or '-' changes
                // nothing.
                string s = sa[i];
                // Capitalize first letter of non-numbers and words that shouldn't be cap.
                if ((0 == i) || ((sa.Length - 1) == i) || !nonCapital.Contains(s))
                {
                    if (s.Length > 0)
                    {
                        s = s.Substring(0, 1).ToUpper(new CultureInfo("en-US", false))
                        + s.Substring(1, s.Length - 1);
                    }
                }
                b.Append(s);
            }
            return b.ToString();
        }

        /// <summary>
        /// searchErrorBundles chooses allDicts or resourceDicts and is passed on to appended
        /// lookups; extractAppends is false for those appended pieces, so an '@' inside them is not
        /// split again.
        /// </summary>
        private string lookupString(string searchString,
				  bool searchErrorBundles,
				  bool extractAppends,
				  Capitalize capitalize)
        {
            if (searchString == null)
            {
                return null;
            }
            // Whitespace-only input comes back untrimmed and skips all further processing.
            if (searchString.Trim().Length == 0)
            {
                return searchString;
            }
            // A leading '#' marks literal text: "#Hello" returns "Hello" untranslated and
            // untrimmed, and anything starting with "#@" returns "".
            if (searchString.Length > 0 && searchString.ElementAt(0) == '#')
            {
                if ((searchString.Length > 1) && (searchString.ElementAt(1) == '@'))
                {
                    return "";
                }
                else
                {
                    return searchString.Substring(1);
                }
            }
            string result = null;
            List<string> parameters = new List<string>();
            List<string> appends = new List<string>();
            // Appends are extracted first, so '#' parameters after an '@' stay with that append:
            // "Key@Other#p" gives appends ["Other#p"] and key "Key", while "Key#p@Other" gives
            // appends ["Other"], parameters ["p"] and key "Key".
            if (extractAppends)
            {
                searchString = extractParameters(searchString, appends, appendPattern);
            }
            searchString = extractParameters(searchString, parameters, paramPattern);
            List<Dictionary<string, string>> usedBundles = resourceDicts;
            if (searchErrorBundles)
                usedBundles = allDicts;
            // The first dictionary with a hit wins.
            foreach (Dictionary<string, string> dict in usedBundles)
            {
                result = searchResourceBundle(searchString, dict, true);
                if (result != null)
                    break;
            }
            // Keys with no letters, digits, '_' or symbols, or whose core is a number such as
            // "(42)", are returned as they are, without the missing-resource log.
            if (result == null)
            {
                string[] parts = parseString(searchString);
                double d;
                if ((parts[1].Length == 0))
                {
                    result = searchString;
                }
                else if (double.TryParse(parts[1], out d))
                {
                    result = searchString;
                }
            }
            // The whole string is parsed as a number using the current culture's rules.
            if (result == null && double.TryParse(searchString, out double x))
            {
                result = searchString;
            }
            // A missing key falls back to itself with underscores turned into spaces: "Open_file"
            // gives "Open file".
            if (result == null)
            {
                result = searchString;
                if (SystemUtil.IsDevelop())
                {
                    Logger.Log("Missing resource (" + locale + "): " + result);
                }
                result = result.Replace('_', ' ');
            }
            if (Capitalize.BEFOREPARAMETERS == capitalize)
            {
                result = doCapitalize(result);
            }
            result = insertParameters(result, parameters);
            result = appendResources(result, appends, searchErrorBundles);
            if (Capitalize.AFTERPARAMETERS == capitalize)
            {
                result = doCapitalize(result);
            }
            // When a value starts with the tag, doCapitalize only uppercases its '$', so the word
            // right after the tag keeps its case; the tag is removed here afterwards.
            if (result.StartsWith(TRANSLATE_TAG))
            {
                result = result.Substring(TRANSLATE_TAG.Length);
            }
            return result.Trim();
        }

        /// <summary>
        /// Collects the text after the marker from every match, in order, with each match running
        /// up to the next marker of the same kind; the string is cut at the first match, so "A#x#y"
        /// gives parameters ["x","y"] and returns "A".
        /// </summary>
        private string extractParameters(string searchedString, List<string> parameters, Regex pattern)
        {
            MatchCollection matcher = pattern.Matches(searchedString);
            for (int i = 0; i < matcher.Count; i++)
            {
                parameters.Add(matcher[i].Value.Substring(1));
                if (i == 0)
                {
                    searchedString = searchedString.Substring(0, matcher[i].Index);
                }
            }
            return searchedString;
        }

        private string insertParameters(string searchedString, List<string> parameters)
        {
            if (parameters.Count > 0)
            {
                // A single parameter replaces every '#'; several parameters replace "#0", "#1" and
                // so on in index order, so "From #0 to #1" with ["a","b"] gives "From a to b".
                if (parameters.Count == 1)
                {
                    searchedString = searchedString.Replace("#", decode(parameters.ElementAt(0)));
                }
                else
                {
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        searchedString = searchedString.Replace("#" + i, decode(parameters.ElementAt(i)));
                    }
                }
            }
            return searchedString;
        }

        /// <summary>
        /// Each appended key is translated recursively without capitalization and concatenated with
        /// no separator; every piece has already been trimmed by lookupString.
        /// </summary>
        private string appendResources(string searchedString, List<string> appends, bool searchErrorBundles)
        {
            if (appends.Count > 0)
            {
                StringBuilder builder = new StringBuilder(searchedString);
                foreach (string appendKey in appends)
                {
                    builder.Append(lookupString(appendKey, searchErrorBundles, false, Capitalize.NEVER));
                }
                return builder.ToString();
            }
            return searchedString;
        }

        /// <summary>
        /// Tries the exact key, then the core from parseString with the prefix and suffix put back,
        /// so " Name:" gives " " + value of "Name" + ":", then keys with shorter suffixes; the only
        /// caller passes keepNonLetters as true.
        /// </summary>
        private string searchResourceBundle(string searchedString, Dictionary<string, string> bundle, bool keepNonLetters)
        {
            string result = null;
            if (bundle.ContainsKey(searchedString))
            {
                result = bundle[searchedString];
            }
            else
            {
                string[] parts = parseString(searchedString);
                if (parts[1].Length > 0)
                {
                    if (bundle.ContainsKey(parts[1]))
                    {
                        string r = bundle[parts[1]];
                        if (keepNonLetters)
                        {
                            result = parts[0] + r + parts[2];
                        }
                        else
                        {
                            result = r;
                        }
                    }
                    else
                    {
                        // Drops one more trailing suffix character on each pass, so "Save...:"
                        // tries "Save...", "Save..", "Save." and "Save"; on a hit the value is
                        // followed by the dropped characters, for example value of "Save..." +
                        // ":", and the prefix, though part of the key, is not re-added.
                        string suffix = parts[2];
                        for (int i = 0; i < suffix.Length; i++)
                        {
                            string key = parts[0] + parts[1] + suffix.Substring(0, suffix.Length - i - 1);
                            if (bundle.ContainsKey(key))
                            {
                                string r = bundle[key];
                                if (keepNonLetters)
                                {
                                    result = r + suffix.Substring(suffix.Length - i - 1);
                                }
                                else
                                {
                                    result = r;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }



        /// <summary>
        /// Splits a string into the run of invalid characters before the first valid one, the core
        /// up to the last valid character, and the trailing run: "  (Hello)!" gives ["  (",
        /// "Hello", ")!"], "..." gives ["...", "", ""] and "" gives three empty strings.
        /// </summary>
        public static string[] parseString(string str)
        {
            char[] chars = str.ToCharArray();
            char c;
            int i = 0;
            int j = chars.Length - 1;
            if (j < 0)
            {
                return new string[] { "","","" };
            }
            for (; i <= j; i++)
            {
                c = chars[i];
                if (isValidChar(c))
                {
                    break;
                }
            }
            c = chars[j];
            while (j > i && !isValidChar(c))
            {
                c = chars[--j];
            }
            j++;
            return new string[] { str.Substring(0, i), str.Substring(i, j - i), str.Substring(j) };
        }
        /// <summary>
        /// Letters, digits, '_' and Unicode symbols such as '+' or '$' count as valid; punctuation
        /// and whitespace do not.
        /// </summary>
        private static bool isValidChar(char c)
        {
            return Char.IsLetterOrDigit(c) || c.CompareTo('_') == 0 || Char.IsNumber(c) || Char.IsSymbol(c);
        }

        /// <summary>
        /// Keeps every delimiter match as its own element between the text pieces; adjacent
        /// delimiters or a trailing delimiter produce empty pieces, and empty input gives an empty
        /// array.
        /// </summary>
        private string[] SplitWithDelimeters(Regex regex, string searchedString)
        {
            if (searchedString == null || searchedString.Length == 0)
            {
                return new string[] { };
            }
            List<string> result = new List<string>();
            int i = 0;
            foreach (Match matcher in regex.Matches(searchedString))
            {
                result.Add(searchedString.Substring(i, matcher.Index - i));
                result.Add(matcher.Value);
                i = matcher.Index + matcher.Length;
            }
            result.Add(searchedString.Substring(i));
            return result.ToArray();
        }

    }
}
