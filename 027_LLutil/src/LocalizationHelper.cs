/*
 * Loads localized UI and error strings from Java-style .properties files packed inside plugin .jar
 * archives, and answers lookups against them. It uses its own small ZIP reader to find and inflate
 * those entries. Initialize records the culture, plugin folder and chosen resource sets, and maps
 * the culture to a code such as fr_FR. It then opens each set's jar, fills that code into the
 * entry paths, and parses key=value lines into two static dictionaries, one for strings and one
 * for errors. Localize and LocalizeError read only those dictionaries, so before Initialize every
 * key misses. ZipFile lists a jar's entries by finding the end-of-central-directory record
 * (following zip64 records when offsets overflow 32 bits) and walking the central directory, then
 * later seeks each entry's local header to return its stored or deflated bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;


namespace LLutil
{
    /// <summary>
    /// Provides access to RENNETOR resource strings in the installed language, and set RENNETOR language environement variable for scripting. 
    /// </summary>
    public static class LocalizationHelper
    {
        #region LocalizationHelper variables

        /// <summary>
        /// Becomes true only at the very end of a successful Initialize, after the dictionaries are
        /// loaded. SetRennetorLanguage and GetRennetorLanguageArgument throw while it is false.
        /// </summary>
        private static bool _isInitialized = false;

        /// <summary>
        /// Maps each resource key to its raw, still-escaped value, gathered from the string file of
        /// every loaded jar. Because Dictionary.Add rejects duplicates and the exception is
        /// swallowed, the first jar in load order that defines a key wins. LoadResourceStrings
        /// clears it on every load.
        /// </summary>
        private static Dictionary<string, string> StringTranslator = new Dictionary<string, string>();
        /// <summary>
        /// Same shape and rules as StringTranslator, but filled from each jar's error file.
        /// LocalizeError reads it, so string keys and error keys never collide.
        /// </summary>
        private static Dictionary<string, string> ErrorTranslator = new Dictionary<string, string>();
        /// <summary>
        /// Lower-case words that LocalizeAndCapitalize leaves uncapitalized. Contains is
        /// case-sensitive, so "The" is not matched by "the". The list is filled once and reused by
        /// later Initialize calls.
        /// </summary>
        private static List<string> noCapWords = new List<string>();
        /// <summary>
        /// Names the resource sets that can be loaded. Each value has exactly one entry in
        /// ResourceLocations. InitializeAll loads them in this declaration order, so a key defined
        /// in several sets takes its value from the earliest one.
        /// </summary>
        public enum LanguageResources
        {
            Resources,
            Design,
            GeomMesh,
            Install,
            Maxwell,
            Particle,
            Post,
            Solid,
            Solver,
            Transport,
            ExternalResources,
            LiveLinkLanguageResources,
            LLUtilLanguageResources
        }
        /// <summary>
        /// For each resource set, holds a three-element array. Element 0 is the jar file name in
        /// the plugins folder, element 1 is the string-file path inside the jar, and element 2 is
        /// the error-file path or an empty string. Both paths contain a {0} placeholder for the
        /// language code.
        /// </summary>
        private static Dictionary<LanguageResources, string[]> ResourceLocations = new Dictionary<LanguageResources, string[]>();

        /// <summary>
        /// These arrays need to stay in this order, this determines the relationsihp...
        /// </summary>
        public static string[] SupportedLanguageCodes = new string[] { "zh-CN", "zh-TW", "en-US", "fr-FR", "de-DE", "it-IT", "ja-JP", "ko-KR", "es-ES" };
        /// <summary>
        /// Parallel to SupportedLanguageCodes: index i names the language of code i, so index 1
        /// pairs "zh-TW" with "Chinese, Traditional". Each code is the hyphenated form of a value
        /// DetermineRennetorLanguage can return.
        /// </summary>
        public static string[] SupportedLanguageNames = new string[] { "Chinese, Simplified", "Chinese, Traditional", "English", "French", "German", "Italian", "Japanese", "Korean", "Spanish" };

        #endregion

        #region LocalizationHelper properties

        /// <summary>
        /// Stays false until the first Initialize finishes loading. A later Initialize that throws
        /// part-way leaves it at whatever it was before.
        /// </summary>
        public static bool IsInitialized
        {
            get 
            {
                return _isInitialized;
            }
        }

        /// <summary>
        /// Gets the local culture.
        /// </summary>
        public static CultureInfo LocalCulture { get; private set; }

        /// <summary>
        /// Gets the rennetor plugins folder.
        /// </summary>
        public static string RennetorPluginsFolder { get; private set; }

        /// <summary>
        /// Gets the rennetor language.
        /// </summary>
        public static string RennetorLanguage { get; private set; }

        /// <summary>
        /// Gets or sets the resource .jar files to load.
        /// </summary>
        private static List<LanguageResources> ResourceJarFiles { get; set; }

        #endregion

        #region Initialization methods

        /// <summary>
        /// Used to initialize Localization for any external program.
        /// </summary>
        public static void Initialize(CultureInfo localCulture, string pluginsFolder)
        {
            // Resources is added before ExternalResources, so when both files define the same key
            // the base Resources value is the one kept.
            List<LanguageResources> resources = new List<LanguageResources>();
            resources.Add(LanguageResources.Resources);
            resources.Add(LanguageResources.ExternalResources);

            Initialize(localCulture, pluginsFolder, resources);
        }

        public static void InitializeAll(CultureInfo localCulture, string pluginsFolder)
        {
            // Turns every enum name back into its value, giving all thirteen sets in declaration
            // order. Every one of them has a ResourceLocations entry, so none is looked up in
            // vain.
            List<LanguageResources> resources = Enum.GetNames(typeof(LanguageResources))
                    .Select(s => (LanguageResources)Enum.Parse(typeof(LanguageResources), s)).ToList();

            Initialize(localCulture, pluginsFolder, resources);
        }

        /// <summary>
        /// Order matters here. The culture, jar list and folder must be stored before the language
        /// is derived, the language must be known before LoadResourceStrings fills it into entry
        /// paths, and the flag is set only after loading succeeds.
        /// </summary>
        public static void Initialize(CultureInfo localCulture, string pluginsFolder, List<LanguageResources> resourceJarFiles)
        {
            // Filled before the argument check, so the location table exists even if this call
            // then throws for an empty list.
            PopulateResourceLocations();

            // An empty list would load nothing and leave every lookup missing, so it is rejected
            // before any property changes.
            if (resourceJarFiles.Count == 0)
            {
                throw new Exception("No .jar resource files specificed");
            }

            LocalCulture = localCulture;
            ResourceJarFiles = resourceJarFiles;
            RennetorPluginsFolder = pluginsFolder;

            PopulateNoCapWordList();

            // Must come before LoadResourceStrings, which fills this code into every properties
            // path.
            RennetorLanguage = DetermineRennetorLanguage(LocalCulture);

            // Populate dictionaries with our local language
            LoadResourceStrings();

            // Set last, so a throw from loading leaves the language-argument methods unusable when
            // no earlier Initialize has succeeded.
            _isInitialized = true;

        }

        /// <summary>
        /// Publishes the language code as an environment variable of the current process, where
        /// child processes started afterwards inherit it. Throws until Initialize has succeeded.
        /// </summary>
        public static void SetRennetorLanguage()
        {
            if (!IsInitialized)
            {
                throw new Exception("LocalizationHelper not initialized");
            }

            // The variable name is the literal text "-Dcs.locale", including the dash, and the
            // value is a code such as de_DE.
            Environment.SetEnvironmentVariable("-Dcs.locale", RennetorLanguage);
        }
        /// <summary>
        /// Builds a JVM-style system property argument. For a German culture this returns
        /// "-Dcs.locale=de_DE". Throws until Initialize has succeeded.
        /// </summary>
        public static string GetRennetorLanguageArgument()
        {
            if (!IsInitialized)
            {
                throw new Exception("LocalizationHelper not initialized");
            }
            return "-Dcs.locale="+RennetorLanguage;
        }


            #region Initializaton Helper methods
        /// <summary>
        /// Fills the jar and path table once. Repeat calls return at once because the dictionary is
        /// no longer empty, so Add never meets a duplicate key.
        /// </summary>
        private static void PopulateResourceLocations()
        {
            // Populate the dictionary with keys just once.
            if (ResourceLocations.Count != 0) { return; }

            ResourceLocations.Add(LanguageResources.Resources, new string[] { "com.rennetor.resources_1.0.0.jar", @"com/rennetor/resources/RennetorResource_{0}.properties", @"com/rennetor/resources/RennetorError_{0}.properties" });
            ResourceLocations.Add(LanguageResources.ExternalResources, new string[] { "com.rennetor.externalresources_1.0.0.jar", @"com/rennetor/externalresources/resources/ExternalResource_{0}.properties", @"com/rennetor/externalresources/resources/ExternalError_{0}.properties" });
            ResourceLocations.Add(LanguageResources.Design, new string[] { "com.rennetor.design_1.0.0.jar", @"com/rennetor/design/resources/DesignResource_{0}.properties", @"com/rennetor/design/resources/DesignError_{0}.properties" });
            ResourceLocations.Add(LanguageResources.GeomMesh, new string[] { "com.rennetor.geommesh_1.0.0.jar", @"com/rennetor/geommesh/resources/GeomMeshResource_{0}.properties", @"com/rennetor/geommesh/resources/GeomMeshError_{0}.properties" });
            // Install has no error file; its empty third element makes LoadResourceStrings skip
            // the error pass for this jar.
            ResourceLocations.Add(LanguageResources.Install, new string[] { "com.rennetor.install_1.0.0.jar", @"com/rennetor/install/InstallerResource_{0}.properties", @"" });
            ResourceLocations.Add(LanguageResources.Maxwell, new string[] { "com.rennetor.maxwell_1.0.0.jar", @"com/rennetor/maxwell/resources/MaxwellResource_{0}.properties", @"com/rennetor/maxwell/resources/MaxwellError_{0}.properties" });
            ResourceLocations.Add(LanguageResources.Particle, new string[] { "com.rennetor.particle_1.0.0.jar", @"com/rennetor/particle/resources/ParticleResource_{0}.properties", @"com/rennetor/particle/resources/ParticleError_{0}.properties" });
            ResourceLocations.Add(LanguageResources.Post, new string[] { "com.rennetor.post_1.0.0.jar", @"com/rennetor/post/resources/PostResource_{0}.properties", @"com/rennetor/post/resources/PostError_{0}.properties" });
            ResourceLocations.Add(LanguageResources.Solid, new string[] { "com.rennetor.solid_1.0.0.jar", @"com/rennetor/solid/resources/SolidResource_{0}.properties", @"com/rennetor/solid/resources/SolidError_{0}.properties" });
            ResourceLocations.Add(LanguageResources.Solver, new string[] { "com.rennetor.solver_1.0.0.jar", @"com/rennetor/solver/resources/SolverResource_{0}.properties", @"com/rennetor/solver/resources/SolverError_{0}.properties" });
            ResourceLocations.Add(LanguageResources.Transport, new string[] { "com.rennetor.transport_1.0.0.jar", @"com/rennetor/transport/resources/TransportResource_{0}.properties", @"com/rennetor/transport/resources/TransportError_{0}.properties" });
            ResourceLocations.Add(LanguageResources.LiveLinkLanguageResources, new string[] { "com.rennetor.livelink_1.0.0.jar", @"com/rennetor/livelink/resources/LiveLinkResource_{0}.properties", @"com/rennetor/livelink/resources/LiveLinkError_{0}.properties" });
            ResourceLocations.Add(LanguageResources.LLUtilLanguageResources, new string[] { "com.rennetor.llutil_1.0.0.jar", @"com/rennetor/llutil/resources/LLUtilResource_{0}.properties", @"com/rennetor/llutil/resources/LLUtilError_{0}.properties" });
        }

        /// <summary>
        /// Filled once. The Count check keeps repeat Initialize calls from adding every word a
        /// second time.
        /// </summary>
        private static void PopulateNoCapWordList()
        {
            if (noCapWords.Count != 0)
            {
                return;
            }

            noCapWords.Add("a");
            noCapWords.Add("an");
            noCapWords.Add("at");
            noCapWords.Add("and");
            noCapWords.Add("but");
            noCapWords.Add("by");
            noCapWords.Add("for");
            noCapWords.Add("from");
            noCapWords.Add("in");
            noCapWords.Add("near");
            noCapWords.Add("of");
            noCapWords.Add("off");
            noCapWords.Add("on");
            noCapWords.Add("or");
            noCapWords.Add("so");
            noCapWords.Add("the");
            noCapWords.Add("to");
            noCapWords.Add("vs");
            noCapWords.Add("with");
       
        }

        /// <summary>
        /// Maps a culture to one of nine underscore codes, falling back to en_US. Examples: "fr-CA"
        /// gives fr_FR, "zh-TW" gives zh_TW, "zh-Hans" gives zh_CN, and "pt-BR" or the invariant
        /// culture (empty name) gives en_US.
        /// </summary>
        private static string DetermineRennetorLanguage(CultureInfo localCulture)
        {
            string langCode;
            
	        // Splits the culture name at its first hyphen. "zh-TW" gives lan "zh" and regionCode
	        // "TW"; a neutral name such as "ja" gives lan "ja" and an empty region.
	        int pos = localCulture.Name.IndexOf("-");
            string lan = pos >= 0 ? localCulture.Name.Substring(0, pos) : localCulture.Name;
            string regionCode = pos >= 0 ? localCulture.Name.Substring(pos + 1) : string.Empty;
        
	        switch (lan)
	        {
                case "zh":
                    // Only these exact region parts select Traditional Chinese; any other Chinese
                    // culture, including plain "zh", maps to zh_CN.
                    if(regionCode == "TW" || regionCode == "CHT" || regionCode == "Hant")
                    {
                        langCode = "zh_TW";
                    }
                    else
                    {
                        langCode = "zh_CN";
                    }
                    break;
                case "fr": langCode = "fr_FR";
                    break;
                case "de": langCode = "de_DE";
                    break;
                case "it": langCode = "it_IT";
                    break;
                case "ja": langCode = "ja_JP";
                    break;
                case "ko": langCode = "ko_KR";
                    break;
                case "es": langCode = "es_ES";
                    break;
                case "en": langCode = "en_US";
                    break;
                // Every language without its own case, and every unparsable name, falls back to
                // English.
                default: langCode = "en_US";
                    break;
	        }
            return langCode;
        }

        /// <summary>
        /// Rebuilds both dictionaries from the jars in ResourceJarFiles, in list order. For each
        /// jar it lists the entries, extracts the string file and then the error file for
        /// RennetorLanguage, and adds their key=value lines. A jar that is absent from the plugins
        /// folder is skipped without error.
        /// </summary>
        private static void LoadResourceStrings()
        {
            // Clearing first lets a second Initialize with another culture replace the strings
            // rather than mix two languages.
            StringTranslator.Clear();
            ErrorTranslator.Clear();
            foreach (LanguageResources lrJarFile in ResourceJarFiles)
            {
                string[] locationArray = new string[3];
                // Works on a copy because elements 1 and 2 are overwritten with formatted paths
                // below. Without the copy the stored templates would lose their {0} placeholder,
                // and a later Initialize would reread the first language's files.
                ResourceLocations[lrJarFile].CopyTo(locationArray, 0);

                byte[] fileBytes = null;
                string[] resourceLines = null;

                System.IO.FileInfo plugin = new FileInfo(Path.Combine(RennetorPluginsFolder, locationArray[0]));
                if (plugin.Exists)
                {
                    // Returns an empty or partial list if the archive cannot be read, in which
                    // case neither properties file is found.
                    List<ZipFile.CompressedFileEntry> files = ZipFile.ReadZipCompressedFile(plugin);

                    // For Resources and fr_FR this yields
                    // "com/rennetor/resources/RennetorResource_fr_FR.properties", which must match
                    // the entry name in the jar exactly.
                    locationArray[1] = string.Format(locationArray[1], RennetorLanguage);
                    foreach (ZipFile.CompressedFileEntry file in files)
                    {
                        if (file.FileName.CompareTo(locationArray[1]) == 0)
                        {
                            // Zero-length entries are passed over, so the search continues to a
                            // later entry with the same name that has content. A 64-bit size
                            // counts when the 32-bit field held the zip64 marker.
                            if (file.UncompressedSize != 0 || file.UncompressedSize64 != 0)
                            {
                                fileBytes = ZipFile.GetZipFileEntry(file);
                                break;
                            }
                        }
                    }

                    resourceLines = Encoding.GetEncoding("ISO-8859-1").GetString(fileBytes ?? new byte[0]).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    // A single piece after the CRLF split usually means the file uses bare LF line
                    // ends, so it is split again. For example, "a=1\nb=2" first yields one piece,
                    // then "a=1" and "b=2".
                    if (resourceLines.Length == 1)
                    {
                        resourceLines = Encoding.GetEncoding("ISO-8859-1").GetString(fileBytes).Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    }

                    string[] kvPair = null;
                    foreach (string resourceLine in resourceLines)
                    {
                        // RemoveEmptyEntries guarantees each line has at least one character, so
                        // index 0 exists. Lines starting with # are comments.
                        if (!resourceLine[0].Equals('#'))
                        {
                            // Only lines with exactly one '=' are kept. "k=v" is added, while
                            // "k=a=b" splits into three parts and is dropped, as is a line with no
                            // '='.
                            kvPair = resourceLine.Split(new char[] { '=' });
                            if (kvPair.Length == 2)
                            {
                                try
                                {
                                    // Trailing spaces of the key and leading spaces of the value
                                    // are removed, so "Open = Open File" stores "Open" -> "Open
                                    // File". A repeated key throws ArgumentException, which is
                                    // swallowed, so the first value stays.
                                    StringTranslator.Add(kvPair[0].TrimEnd(new char[] { ' ' }), kvPair[1].TrimStart(new char[] { ' ' }));
                                }
                                catch (System.ArgumentException)
                                {
                                }
                            }
                        }
                    }

                    #region Error Localization

                    if (locationArray[2] != string.Empty)
                    {
                        locationArray[2] = String.Format(locationArray[2], RennetorLanguage);
                        // Reset so that a missing error file parses as empty, rather than
                        // reparsing the string file's bytes into the error dictionary.
                        fileBytes = null;
                        foreach (ZipFile.CompressedFileEntry file in files)
                        {
                            if (file.FileName.CompareTo(locationArray[2]) == 0)
                            {
                                if (file.UncompressedSize != 0 || file.UncompressedSize64 != 0)
                                {
                                    fileBytes = ZipFile.GetZipFileEntry(file);
                                    break;
                                }
                            }
                        }

                        // Same decoding, LF fallback and line rules as the string pass, but
                        // results go to ErrorTranslator.
                        resourceLines = Encoding.GetEncoding("ISO-8859-1").GetString(fileBytes ?? new byte[0]).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        if (resourceLines.Length == 1)
                        {
                            resourceLines = Encoding.GetEncoding("ISO-8859-1").GetString(fileBytes).Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                        }

                        foreach (string resourceLine in resourceLines)
                        {
                            if (!resourceLine[0].Equals('#'))
                            {
                                kvPair = resourceLine.Split(new char[] { '=' });
                                if (kvPair.Length == 2)
                                {
                                    try
                                    {
                                        ErrorTranslator.Add(kvPair[0].TrimEnd(new char[] { ' ' }), kvPair[1].TrimStart(new char[] { ' ' }));
                                    }
                                    catch (System.ArgumentException)
                                    {
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
        }

        #endregion

        #endregion

        #region Localization methods

        /// <summary>
        /// Returns null for a null ID, and "# " + the ID when the key is missing, logging the miss.
        /// Otherwise it returns the unescaped value. Before Initialize the dictionary is empty, so
        /// every key takes the "# " path.
        /// </summary>
        public static string Localize(string resourceID)
        {
            // sometime we will have nothing passed in
            if (resourceID == null) { return null; }

            string result;
            // Check for resource in the string dictionary
            if ( StringTranslator.ContainsKey(resourceID))
            {
                result = System.Text.RegularExpressions.Regex.Unescape(StringTranslator[resourceID]);
            }
            else
            {
                WriteToFile("Could not localize: " + resourceID);
                return "# " + resourceID;
            }

            // The marker is removed and the result trimmed, so "$TRANSLATE$ Save File" is returned
            // as "Save File".
            if (result.Contains("$TRANSLATE$"))
            {
                result = result.Replace("$TRANSLATE$",string.Empty).Trim();
            }

            return result;
        }

        /// <summary>
        /// Same as LocalizeAndCapitalize, but every word is capitalized, including those in the
        /// no-cap list.
        /// </summary>
        public static string LocalizeAndCapitalizeAll(string resourceID)
        {
            return LocalizeAndCapitalize(resourceID, true);
        }

        /// <summary>
        /// Title-cases the localized text, but only for en_US; other languages get Localize's
        /// result unchanged. RennetorLanguage is dereferenced before the try block, so this needs a
        /// completed Initialize.
        /// </summary>
        public static string LocalizeAndCapitalize(string resourceID, bool ignoreNoCapWordList = false)
        {
            if (!RennetorLanguage.Equals("en_US"))
            {
                return Localize(resourceID);
            }

            try
            {
                // The class [ -/] is the character range from space to slash, which includes
                // space, hyphen, period, comma and '!'. The lookbehind splits after each such
                // character and keeps it on the piece. "list of the files" becomes "list ", "of ",
                // "the ", "files".
                string[] msgArr = Regex.Split(Localize(resourceID), "(?<=[ -/])");
                string word = null;
                for (int i = 0; i < msgArr.Length; i++)
                {
                    word = msgArr[i];
                    // Every piece but the last ends with the delimiter it was split after, so one
                    // character is dropped to get the bare word. The last piece has none, and a
                    // single piece is left whole.
                    if (i != msgArr.Length - 1 && msgArr.Length != 1)
                    {
                        word = word.Substring(0, word.Length - 1);
                    }

                    // Trailing punctuation is ignored for the no-cap test, so "the," still matches
                    // "the".
                    while (word.EndsWith(".") || word.EndsWith(",") || word.EndsWith("?") || word.EndsWith("!"))
                    {
                        word = word.Substring(0, word.Length - 1);
                    }

                    // The list is checked for every word, the first included. With the list in
                    // force, "list of the files" becomes "List of the Files" and "a file" becomes
                    // "a File".
                    if (noCapWords.Contains(word) && !ignoreNoCapWordList)
                    {
                        continue;
                    }

                    // Pieces that are empty after trimming, such as a lone space from ", ", are
                    // left alone. Otherwise the first character of the original piece is
                    // upper-cased and its delimiter and punctuation are kept.
                    if (word.Length != 0)
                    {
                        StringBuilder sb = new StringBuilder(msgArr[i]);
                        sb[0] = Char.ToUpper(msgArr[i][0]);
                        msgArr[i] = sb.ToString();
                    }
                }

                // Joining with no separator works because each piece still carries its own
                // delimiter, which restores the original spacing.
                return string.Join("", msgArr);
            }
            catch (Exception)
            {
                // Any failure, such as Localize returning null for a null ID, makes the method
                // return the ID as passed, without localization.
                return resourceID;
            }
        }


        /// <summary>
        /// Works like Localize but against the error dictionary, and marks misses with "¤ " instead
        /// of "# ". There is no null guard, so a null ID reaches Dictionary.ContainsKey, which
        /// throws ArgumentNullException.
        /// </summary>
        public static string LocalizeError(string resourceID)
        {
            string result;
            // Check for resource in error Dic
            if (ErrorTranslator.ContainsKey(resourceID))
            {
                result = System.Text.RegularExpressions.Regex.Unescape(ErrorTranslator[resourceID]);
            }
            else
            {
                WriteToFile("Could not localize error: " + resourceID);
                return "¤ " + resourceID;
            }

            if (result.Contains("$TRANSLATE$"))
            {
                result = result.Replace("$TRANSLATE$", string.Empty).Trim();
            }

            return result;
        }





        /// <summary>
        /// Needs no Initialize. For example, "fr-CA" maps to fr_FR and comes back as "fr-FR", a
        /// value found in SupportedLanguageCodes.
        /// </summary>
        public static string ConvertCultureInfoToClosestRENNETORCode(CultureInfo ci)
        {
            string rennetorLanguageShort = LocalizationHelper.DetermineRennetorLanguage(ci);
            return rennetorLanguageShort.Replace('_', '-');
        }

        /// <summary>
        /// Appends a missing-key message to a log file, but only when the fixed temp folder already
        /// exists; the folder is never created. Any I/O error is swallowed, so a lookup never fails
        /// because of logging.
        /// </summary>
        private static void WriteToFile(string msg)
        {
            try
            {
                if(!Directory.Exists(@"C:\RennetorTemp"))
                {
                    return; 
                }
                // Each line gets a UTC timestamp and ends in CRLF.
                File.AppendAllText(@"C:\RennetorTemp\MissingLocalizationStrings.txt",string.Format("{0}: {1}\r\n",DateTime.Now.ToUniversalTime(),msg));
            }
            catch(Exception)
            {
                return;
            }
        }

        #endregion


    }


    /// <summary>
    /// Reads ZIP archives (here, jar files) directly from their byte layout. ReadZipCompressedFile
    /// lists entries from the central directory, and GetZipFileEntry or ExtractZipFileEntry reopen
    /// the archive to read a single entry's data through ReadZipFileEntry.
    /// </summary>
    public class ZipFile
    {


        /// <summary>
        /// Finds the central directory from the end-of-central-directory record, following the
        /// zip64 locator and record when the 32-bit offset is the 0xFFFFFFFF marker, then reads one
        /// entry per central header. If no record is found it scans from the start of the file for
        /// the first central header. Every exception is swallowed, so the result may be empty or
        /// hold only the entries read before the failure.
        /// </summary>
        public static List<CompressedFileEntry> ReadZipCompressedFile(FileInfo compressedFile)
        {
            List<CompressedFileEntry> files = new List<CompressedFileEntry>();
            try
            {
                // Tracks names already listed, so only the first central-directory entry with a
                // given name is returned.
                List<string> names = new List<string>( );

                using (FileStream infile = File.OpenRead(compressedFile.FullName))
                {
                    bool foundCentralDirHeader = false;
                    
                    bool foundCentralDirEof = false;
                    bool zip64Tag = false;
                    bool foundLocalDirZip64Eof = false;

                    #region Finding EOCD Record

                    // The end record sits at the end of the file, followed only by an optional
                    // comment, so every byte offset is tried from the last four bytes backwards
                    // until its signature appears.
                    long i = infile.Length - 4;
                    for (; i > 0; i--)
                    {
                        infile.Position = i;
                        Byte[] ZipEOCD = new Byte[4];
                        int bytesRead;
                        bytesRead = infile.Read(ZipEOCD, 0, ZipEOCD.Length);
                        if(bytesRead != 4)
                        {
                            break;
                        }
                        
                        System.Collections.BitArray Bits;
                        Bits = new System.Collections.BitArray (ZipEOCD);
                        int[] TmpDirHdr =new int[1];
                        // A BitArray built from bytes and copied into an int packs them
                        // little-endian, matching ZIP's byte order. Four bytes give a signed
                        // 32-bit value, so 0xFFFFFFFF reads as -1; two bytes give an unsigned
                        // 16-bit value.
                        Bits.CopyTo (TmpDirHdr , 0);
                        
                        if (  TmpDirHdr[0] == 101010256)  //found end of central directory record
                        {
                            foundCentralDirEof = true;

                            // Skips disk numbers, entry counts and the directory size (12 bytes)
                            // to reach the four-byte offset of the central directory.
                            infile.Position += 2; // disk - 2 Bytes
                            infile.Position += 2; // sdisk - 2 Bytes
                            infile.Position += 2; // local Entries - 2 Bytes
                            infile.Position += 2; // total entries - 2 Bytes
                            infile.Position += 4; // central directory size - 4 Bytes
                            Byte[] StartingDiskNum = new Byte[4];
                            infile.Read(StartingDiskNum, 0, 4); // central directory start - 4 Bytes
                            int[] StartingDisk= new int[1];
                            Bits = new System.Collections.BitArray (StartingDiskNum);
                            Bits.CopyTo (StartingDisk , 0);
                            // An offset of 0xFFFFFFFF (-1 here) means the real offset is in the
                            // zip64 records. The stream goes back to the end record, from which
                            // the zip64 search continues backwards.
                            if (StartingDisk[0] == -1)
                            {
                                zip64Tag = true;
                                infile.Position = i;
                                break;
                            }
                           

                            Byte[] LengthBytes = new Byte[2];
                            // The comment length and comment bytes are read only to move past
                            // them; the jump below replaces the position anyway.
                            infile.Read(LengthBytes, 0, 2); // zip comment length - 2 Bytes
                            int[] ComLength= new int[1];
                            Bits = new System.Collections.BitArray (LengthBytes ); 
                            Bits.CopyTo(ComLength, 0);
                            Byte[] ContentsBytes = new Byte[ComLength[0]];

                            infile.Read(ContentsBytes, 0, ComLength[0]);
                            string zipContents = System.Text.Encoding.ASCII.GetString(ContentsBytes);
                            // Moves straight to the central directory's first header, where the
                            // scanning loop below reads its signature.
                            infile.Position = StartingDisk[0];
                            break;
                        }
                    }

                    #endregion

                    #region Zip 64 logic

                    if (zip64Tag)
                    {
                        for (; i > 0; i--)
                        {
                            infile.Position = i;
                            Byte[] ZipEOCD = new Byte[4];
                            int bytesRead;
                            bytesRead = infile.Read(ZipEOCD, 0, ZipEOCD.Length);
                            if (bytesRead != 4)
                            {
                                break;
                            }

                            System.Collections.BitArray Bits;
                            Bits = new System.Collections.BitArray(ZipEOCD);
                            int[] TmpDirHdr = new int[1];
                            Bits.CopyTo(TmpDirHdr, 0);

                            // The locator is searched backwards from the end record, which it
                            // precedes in the archive.
                            if (TmpDirHdr[0] == 117853008)  //found zip64 end of central directory locator
                            {
                                // The locator holds the disk number, then the eight-byte absolute
                                // offset of the zip64 end record.
                                infile.Position += 4; // starting disk bytes
                                Byte[] LengthBytes = new Byte[8];
                                infile.Read(LengthBytes, 0, 8); // offset of zip64 end of central directory record - 8 bytes
                                long[] size = new long[1];
                                size[0] = BitConverter.ToInt64(LengthBytes, 0);

                                infile.Position += 4; // total number of disks - 4 bytes
                                infile.Position = size[0];
                                ZipEOCD = new Byte[4];
                                bytesRead = infile.Read(ZipEOCD, 0, ZipEOCD.Length);
                                if (bytesRead != 4)
                                {
                                    break;
                                }

                                Bits = new System.Collections.BitArray(ZipEOCD);
                                TmpDirHdr = new int[1];
                                Bits.CopyTo(TmpDirHdr, 0);

                                if (TmpDirHdr[0] == 101075792) //found zip64 end of central directory record
                                {
                                    foundLocalDirZip64Eof = true;

                                    // Skips 44 bytes of sizes, versions, disk numbers, entry
                                    // counts and directory size, to reach the 64-bit offset of the
                                    // central directory.
                                    infile.Position += 8; //size of zip64 end of central directory record - 8 bytes
                                    infile.Position += 2; // version made by 2 bytes
                                    infile.Position += 2; // version needed to extract 2 bytes
                                    infile.Position += 4; // number of this disk 4 bytes
                                    infile.Position += 4; // number of the disk with the start of the central directory 4 bytes
                                    infile.Position += 8; // total number of entries in the central directory on this disk 8 bytes
                                    infile.Position += 8; // total number of entries in the central directory 8 bytes
                                    infile.Position += 8; // size of the central directory 8 bytes

                                    LengthBytes = new Byte[8]; //offset of start of central directory - 8 bytes
                                    infile.Read(LengthBytes, 0, 8);
                                    size = new long[1];
                                    size[0] = BitConverter.ToInt64(LengthBytes, 0);
                                    infile.Position = size[0];

                                    break;

                                }
                                else
                                {
                                    // A locator that does not lead to a valid zip64 record leaves
                                    // this false, which sends the reader back to the start of the
                                    // file below.
                                    foundLocalDirZip64Eof = false;
                                }
                                break;
                            }
                        }
                    }

                    #endregion

                    #region Filling out Entry Values

                    // Without an end record, the scan for the first central header starts at byte
                    // 0.
                    if (!foundCentralDirEof)
                    {
                        infile.Position = 0;
                    }

                    if (zip64Tag && !foundLocalDirZip64Eof)
                    {
                        infile.Position = 0;
                    }
                    
                    //at this point the file pointer is at the start of the central directory
                    while ( infile.Position + 4 < infile.Length && !foundCentralDirHeader )
                    {
                        Byte[] tmpFileHeader = new Byte[4];
                        int bytesRead;
                        bytesRead = infile.Read(tmpFileHeader, 0, tmpFileHeader.Length);
                        if(bytesRead != 4)
                        {
                            break;
                        }

                        System.Collections.BitArray Bits = new System.Collections.BitArray(tmpFileHeader);
                        int[] F_Header =new int[1];
                        Bits.CopyTo (F_Header , 0);
                        if(  F_Header[0] == 33639248  ) //found central dir file header
                        {
                            foundCentralDirHeader = true;
                        }
                    }

                    // Each pass reads one 46-byte central header plus its name, extra field and
                    // comment, then peeks at the next signature to decide whether another entry
                    // follows.
                    if (foundCentralDirHeader)
                    {
                        bool lastEntry = false;
                        while (!lastEntry)
                        {
                            #region Skip Bytes
                            //Skip version made by (2 bytes)
                            infile.Position += 2;
                            //Skip version needed to extract (2 bytes)
                            infile.Position += 2;
                            //Skip general purpose bit flag (2 bytes)
                            infile.Position += 2;
                            //Skip compression method (2 bytes)
                            infile.Position += 2;
                            //Skip last mod file time (2 bytes)
                            infile.Position += 2;
                            //Skip last mod file date (2 bytes)
                            infile.Position +=2;
                            //Skip the crc digit
                            infile.Position += 4;

                            #endregion

                            //16 Bytes have now been skipped

                            #region Compressed Size

                            Byte[] TmpCompressedSize = new Byte[4];
                            // The four-byte compressed size; a value of -1 means the real size is
                            // in the zip64 extra field.
                            infile.Read(TmpCompressedSize, 0, 4);
                            System.Collections.BitArray Bits = new System.Collections.BitArray (TmpCompressedSize);
                            int[] CompressedSize=new int[1];
                            Bits.CopyTo (CompressedSize , 0);

                            #endregion

                            //20 Bytes have now been acquired

                            #region Uncompressed Size

                            Byte[] TmpUncompressedSize = new Byte[4];
                            infile.Read(TmpUncompressedSize, 0, 4);
                            int[] UncompressedSize=new int[1];
                            Bits = new System.Collections.BitArray (TmpUncompressedSize );
                            Bits.CopyTo (UncompressedSize , 0);

                            #endregion

                            //24 Bytes have now been aqcuired

                            #region File Name

                            Byte[] FileNameLength = new Byte[2];
                            // The name, extra-field and comment lengths are two-byte values that
                            // decide how far to advance after the fixed part of the header.
                            infile.Read(FileNameLength, 0, 2);
                            int[] NameLength=new int[1];
                            Bits = new System.Collections.BitArray (FileNameLength );
                            Bits.CopyTo (NameLength , 0);

                            Byte[] ExtraFieldLength = new Byte[2];
                            infile.Read(ExtraFieldLength, 0, 2);
                            int[] LengthOfExtraField=new int[1];

                            Bits = new System.Collections.BitArray (ExtraFieldLength );
                            Bits.CopyTo (LengthOfExtraField , 0);

                            Byte[] FileCommentLength = new Byte[2];
                            infile.Read(FileCommentLength, 0, 2);
                            int[] CommentLength = new int[1];
                            Bits = new System.Collections.BitArray(FileCommentLength);
                            Bits.CopyTo(CommentLength, 0);

                            // These reads and the two skips move past the disk number, internal
                            // attributes and the four bytes of external attributes.
                            Byte[] DiskStartIndex = new Byte[2];
                            infile.Read(DiskStartIndex, 0, 2);

                            Byte[] InternalFileAttributes = new Byte[2];
                            infile.Read(InternalFileAttributes, 0, 2);

                            infile.Position += 2; //external attributes

                            infile.Position +=2; // external attributes

                            // The offset of this entry's local header from the start of the
                            // archive; -1 means the value is in the zip64 extra field.
                            Byte[] RelativeOffsetOfLocalHeader = new Byte[4];
                            infile.Read(RelativeOffsetOfLocalHeader, 0, 4);
                            int[] RelativeOffset =new int[1];
                            Bits = new System.Collections.BitArray (RelativeOffsetOfLocalHeader );
                            Bits.CopyTo (RelativeOffset , 0);

                            #endregion

                            Byte[] FileName = new Byte[NameLength[0]];
                            infile.Read(FileName, 0, NameLength[0]);
                            // Names are decoded as ASCII, and LoadResourceStrings compares them
                            // with its formatted path.
                            string FileNameString = Encoding.ASCII.GetString(FileName);

                            #region ZIP 64 - 32 bit max size - push variables to 64 bit

                            Nullable<long> SizeUncompressed = null;
                            Nullable<long> SizeCompressed = null;
                            Nullable<long> OffsetFromBeginning = null;

                            // When any 32-bit field holds the -1 marker, the extra field is
                            // searched for 64-bit values, read in the ZIP order of uncompressed
                            // size, compressed size, then offset.
                            if ((CompressedSize[0] == -1) 
                                || (UncompressedSize[0] == -1) 
                                || (RelativeOffset[0] == -1))
                            {
                                // Remembered so that, whatever is read below, the stream lands
                                // exactly after the extra field.
                                long opos = infile.Position;

                                Byte[] sizeBytes = new Byte[2];
                                infile.Read(sizeBytes, 0, sizeBytes.Length);
                                Int16 FieldLength = BitConverter.ToInt16(sizeBytes, 0);
                                // Only an extra field whose first block has header ID 1 (the zip64
                                // block) is decoded; any other block leaves the 64-bit values
                                // null.
                                if (FieldLength == 1)
                                {
                                    Byte[] LengthOfEntry = new Byte[2];
                                    infile.Read(LengthOfEntry, 0, LengthOfEntry.Length);
                                    Int16 size = BitConverter.ToInt16(LengthOfEntry, 0);
                                    if (size >= 8)
                                    {
                                        if (UncompressedSize[0] == -1)
                                        {
                                            Byte[] tmpBytes = new Byte[8];
                                            infile.Read(tmpBytes, 0, 8);
                                            SizeUncompressed = BitConverter.ToInt64(tmpBytes, 0);
                                        }

                                    }

                                    if (CompressedSize[0] == -1)
                                    {
                                        Byte[] tmpBytes = new Byte[8];
                                        infile.Read(tmpBytes, 0, 8);
                                        SizeCompressed = BitConverter.ToInt64(tmpBytes, 0);
                                    }
                                    if (RelativeOffset[0] == -1)
                                    {
                                        Byte[] tmpBytes = new Byte[8];
                                        infile.Read(tmpBytes, 0, 8);
                                        OffsetFromBeginning = BitConverter.ToInt64(tmpBytes, 0);
                                    }
                                }
                                // Advances by the declared extra-field length from where it began,
                                // so the comment skip and next signature read stay aligned.
                                infile.Position = opos + LengthOfExtraField[0];
                            }
                            else
                            {
                                infile.Position += LengthOfExtraField[0];
                            }

                            #endregion

                            // Skips the file comment, so the stream now sits on the next header's
                            // signature.
                            infile.Position += CommentLength[0];

                            // A repeated name is skipped, but its bytes have already been
                            // consumed, so parsing continues with the next entry.
                            if (!names.Contains(FileNameString))
                            {
                                names.Add(FileNameString);
                                files.Add(new CompressedFileEntry(compressedFile));
                                files[files.Count - 1].FileName = FileNameString;
                                // The 32-bit values are always stored; the 64-bit ones only when
                                // the zip64 field supplied them, and otherwise they stay 0.
                                files[files.Count - 1].RelativeOffset = RelativeOffset[0];

                                if (OffsetFromBeginning != null)
                                {
                                    files[files.Count - 1].RelativeOffset64 =(long) OffsetFromBeginning;
                                    
                                }

                                files[files.Count - 1].CompressedSize= CompressedSize[0];
                                if (SizeCompressed != null)
                                {
                                    files[files.Count - 1].CompressedSize64 = (long)SizeCompressed;
                                }
                                
                                files[files.Count - 1].UncompressedSize = UncompressedSize[0];
                                if (SizeUncompressed != null)
                                {
                                    files[files.Count - 1].UncompressedSize64 = (long)SizeUncompressed;
                                }
                            }

                            Byte[] Tmp4Bytes = new Byte[4];
                            int bytesRead4 = infile.Read(Tmp4Bytes, 0, Tmp4Bytes.Length);
                            if (bytesRead4 != 4)
                            {
                                break;
                            }

                            Bits = new System.Collections.BitArray(Tmp4Bytes);
                            int[] four = new int[1];
                            Bits.CopyTo(four, 0);
                            // Any other signature, usually the end-of-central-directory record,
                            // ends the listing.
                            if (four[0] != 33639248) //didnt find dir header
                            {
                                lastEntry = true;
                            }
                            if (four[0] == 101010256 )
                            {
                                foundCentralDirEof = true;
                            }
                        }
                    }

                    #endregion
                }
            }
            catch (Exception)
            {
            }
            // The list holds whatever was read before the end or before any exception.
            return files;
        }

        /// <summary>
        /// Expands an entry from the directory.
        /// </summary>
        /// <param name="infile"></param>
        /// <param name="fileEntry"></param>
        /// <returns>The resulting data from the specified file.</returns>
        public static byte[] ReadZipFileEntry(Stream infile, CompressedFileEntry fileEntry)
        {
            // Create a Byte Array to return
            Byte[] DataBytes;
            // The output buffer takes the 32-bit size unless it holds the -1 marker, in which case
            // the 64-bit size is used. An entry stored with 0xFFFFFFFF thus gets a buffer of
            // UncompressedSize64 bytes.
            if (fileEntry.UncompressedSize != -1)
            {
                DataBytes = new Byte[fileEntry.UncompressedSize];
            }
            else
            {
                DataBytes = new Byte[fileEntry.UncompressedSize64];
            }
            
            try
            {
                #region Reading in information

                // Seeks to the entry's local header, using the 64-bit offset when the 32-bit one
                // is the -1 marker.
                if (fileEntry.RelativeOffset != -1)
                {
                    infile.Position = fileEntry.RelativeOffset;
                }
                else
                {
                    infile.Position = fileEntry.RelativeOffset64;
                }

                Byte[] tmpFileHeader = new Byte[4];
                infile.Read(tmpFileHeader, 0, tmpFileHeader.Length);
                System.Collections.BitArray Bits;
                Bits = new System.Collections.BitArray (tmpFileHeader);
                int[] F_Header =new int[1];
                Bits.CopyTo (F_Header , 0);
                if(  F_Header[0] != 67324752  ) //found start of file header
                {
                    throw new Exception(string.Format("File header not found for file {0}.", fileEntry.FileName ));
                }

                //Version needed to extract
                Byte[] bytes = new Byte[2];
                // The reads below walk the 30-byte local header. Only the compression method, name
                // length and extra-field length affect where the data starts.
                infile.Read(bytes, 0, 2);

                //General purpose bit flag
                bytes = new Byte[2];
                infile.Read(bytes, 0, 2);
                Bits = new System.Collections.BitArray(bytes);
                bool bit0 = Bits[0];
                bool bit3 = Bits[3];

                //Compression method
                bytes = new Byte[2];
                infile.Read(bytes, 0, 2);
                Bits = new System.Collections.BitArray (bytes);
                int[] compressionMethod = new int[1];
                Bits.CopyTo (compressionMethod ,0);

                //last mod file time, last mod file date and crc-32
                infile.Position = infile.Position + 8;

                //compressed size
                bytes = new Byte[4];
                infile.Read(bytes, 0, 4);
                Bits = new System.Collections.BitArray(bytes);
                int[] compressedSize = new int[1];
                Bits.CopyTo(compressedSize, 0);
                int testSize = compressedSize[0];


                //uncompressed size 
                bytes = new Byte[4];
                infile.Read(bytes, 0, 4);

                //file name length
                bytes = new Byte[2];
                infile.Read(bytes, 0, 2);
                int[] fileNameLength = new int[1];
                Bits = new System.Collections.BitArray(bytes);
                Bits.CopyTo(fileNameLength, 0);

                //extra field length
                bytes = new Byte[2];
                infile.Read(bytes, 0, 2);
                int[] extraFieldLength = new int[1];
                Bits = new System.Collections.BitArray(bytes);
                Bits.CopyTo(extraFieldLength, 0);

                // The local name and extra field can differ in length from the central ones, so
                // both are read from this header to find the first data byte.
                Byte[] fileNameBytes = new Byte[fileNameLength[0]];
                infile.Read(fileNameBytes, 0, fileNameLength[0]);
                string fileName = Encoding.ASCII.GetString(fileNameBytes);

                infile.Position = infile.Position + extraFieldLength[0];
                #endregion

                #region Decompressing


                Byte[] compressedBytes;
                // The amount of data read comes from the central-directory sizes in fileEntry, not
                // from the local header's size fields.
                if (fileEntry.CompressedSize != -1)
                {
                    compressedBytes = new Byte[fileEntry.CompressedSize];
                }
                else
                {
                    compressedBytes = new Byte[fileEntry.CompressedSize64];
                }
                infile.Read(compressedBytes, 0, compressedBytes.Length);
                // Method 0 means the data is stored uncompressed, so the raw bytes are returned as
                // they are.
                if (compressionMethod[0] == 0) // stored without compression
                {
                    return compressedBytes;
                }
                // Any other method is handed to DeflateStream, which decodes raw deflate data.
                using (MemoryStream ms = new MemoryStream(compressedBytes))
                {
                    using (System.IO.Compression.DeflateStream decompressionStream = new System.IO.Compression.DeflateStream(ms, System.IO.Compression.CompressionMode.Decompress))
                    {
                        int bytesRead = 0;
                        int chunkRead;
                        // Read can return fewer bytes than asked, so the loop keeps reading until
                        // the buffer is full or the stream ends.
                        while (bytesRead < DataBytes.Length && (chunkRead = decompressionStream.Read(DataBytes, bytesRead, DataBytes.Length - bytesRead)) > 0)
                        {
                            bytesRead += chunkRead;
                        }
                        // Running short of the expected uncompressed size raises an exception
                        // rather than returning a partly filled buffer.
                        if (bytesRead != DataBytes.Length)
                        {
                            throw new Exception("Data wasn't decompressed correctly.");
                        }
                    }
                }
                #endregion

            }
            catch (Exception)
            {
                // Rethrows unchanged, so callers see the original exception and stack trace.
                throw;
            }


            return DataBytes;
        }


        /// <summary>
        /// Extracts a compressed file entry into the given directory.
        /// </summary>
        /// <param name="fileEntry"></param>
        /// <param name="extractDirectory"></param>
        /// <returns>True if the entry was written, otherwise false.</returns>
        public static bool ExtractZipFileEntry(CompressedFileEntry fileEntry, string extractDirectory)
        {
            // Creates the target folder if needed, then writes the entry's bytes to a file named
            // after the last part of the entry name. Returns false on any read or write failure.
            if (!Directory.Exists(extractDirectory))
            {
                Directory.CreateDirectory(extractDirectory);
            }

            try
            {
                byte[] DataBytes;
                using (FileStream infile = File.OpenRead(fileEntry.ContainerFile))
                {
                    DataBytes = ReadZipFileEntry(infile, fileEntry);
                    infile.Close();
                }
                #region Extracting
                string outFileName;
                // Directory parts are dropped, so "com/x/File.properties" is written as
                // File.properties directly in extractDirectory.
                if (fileEntry.FileName.IndexOfAny(new char[] { '/', '\\' }) >= 0)
                {
                    outFileName = Path.Combine(extractDirectory, fileEntry.FileName.Substring(fileEntry.FileName.LastIndexOfAny(new char[] { '/', '\\' }) + 1));
                }
                else
                {
                    outFileName = Path.Combine(extractDirectory, fileEntry.FileName);
                }

                // File.Create replaces any existing file of the same name.
                using (FileStream outfile = File.Create(outFileName))
                {
                    outfile.Write(DataBytes, 0, DataBytes.Length);
                    outfile.Close();
                }

                #endregion

            }
            catch (Exception)
            {
                return false;
            }


            return true;
        }


        /// <summary>
        /// Opens the archive named by the entry, reads the entry's bytes and closes the file. Any
        /// failure, including a missing archive or a bad header, yields null; LoadResourceStrings
        /// treats null as an empty file.
        /// </summary>
        public static byte[] GetZipFileEntry(CompressedFileEntry fileEntry)
        {

            byte[] resultBytes;
            try
            {
                using (FileStream infile = File.OpenRead(fileEntry.ContainerFile))
                {
                    resultBytes = ReadZipFileEntry(infile, fileEntry);
                }

                return resultBytes;
            }
            catch (Exception)
            {
                return null;
            }
        }




        /// <summary>
        /// One central-directory entry. It keeps the archive path so the entry can be read later
        /// without the list. Each 32-bit field holds the header value; when that value is -1, the
        /// matching 64-bit field carries the real number from the zip64 extra field.
        /// </summary>
        public class CompressedFileEntry
        {
            /// <summary>
            /// retrns the zip file where this entry was found.
            /// </summary>
            public string ContainerFile { get { return _zipFile; } }
            public string FileName { get { return _fileName; } set { _fileName = value; } }
           

            /// <summary>
            /// A value of -1 here is the 0xFFFFFFFF zip64 marker, read as a signed int.
            /// </summary>
            public int RelativeOffset { get { return _relativeOffset; } set { _relativeOffset = value; } }
            public int CompressedSize { get { return _compressedSize; } set { _compressedSize = value; } }
            public int UncompressedSize { get { return _uncompressedSize; } set { _uncompressedSize = value; } }

            
            /// <summary>
            /// Filled only when the zip64 extra field supplied a value, and 0 otherwise. Readers
            /// check the 32-bit field for -1 before using these.
            /// </summary>
            public long RelativeOffset64 { get { return _relativeOffset64; } set { _relativeOffset64 = value; } }
            public long CompressedSize64 { get { return _compressedSize64; } set { _compressedSize64 = value; } }
            public long UncompressedSize64 { get { return _uncompressedSize64; } set { _uncompressedSize64 = value; } }

            /// <summary>
            /// Stores the full path, so the entry can later be reopened independently of the
            /// FileInfo.
            /// </summary>
            public CompressedFileEntry(FileInfo zipFile)
            {
                _zipFile = zipFile.FullName;
            }
            #region Private Data Members

            private string _zipFile;

            private string _fileName;
            private int _relativeOffset;
            private int _compressedSize;
            private int _uncompressedSize;

            private long _relativeOffset64;
            private long _compressedSize64;
            private long _uncompressedSize64;

            #endregion

        }
    }
}
/// <summary>
/// Holds an internal static map from string keys to integer counts. The field has no initializer,
/// so it is null until something assigns it.
/// </summary>
class CountRegistry{
internal static System.Collections.Generic.Dictionary<string, int> Counts;
}
