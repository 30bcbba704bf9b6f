/*
 * Chooses the language for the plug-in's interface text and serves localized strings through the
 * ILocalization interface. The constructor takes a language name either from Revit's current
 * language, mapped by the Revit API provider, or from the caller's selection. It turns that name
 * into a language code and a CultureInfo, then initializes the static LocalizationHelper with that
 * culture and the plugins folder. Every lookup method delegates to that static helper, so each
 * relies on the constructor having run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using RENNETOR.LiveLink.Revit.Interfaces;
using LLutil;

namespace RENNETOR.LiveLink.Revit.UI
{
    public class Localization : ILocalization
    {
        private readonly IRevitApiProvider revitApiProvider;
        /// <summary>
        /// Holds the helper's supported language names, whose positions line up with the helper's
        /// list of language codes.
        /// </summary>
        private string[] rennetorLanguages;
        private string languageCodeUsedByLocalization;
        private CultureInfo cultureInfoUsedByLocalization;

        public ILogger Logger { get; private set; }
        public IRennetorPaths RennetorPaths { get; private set; }

        public Localization(IRevitApiProvider revitApiProvider, IRennetorPaths rennetorPaths, ILogger logger, bool useSameLanguageAsRevit,
            String selectedLangugage)
        {
            this.revitApiProvider = revitApiProvider;
            RennetorPaths = rennetorPaths;
            Logger = logger;
            var rennetorLocalizationFilesFolder = rennetorPaths.PluginsFolder;
            rennetorLanguages = LocalizationHelper.SupportedLanguageNames;
            string initiateWithRennetorLanguage;
            if (useSameLanguageAsRevit)
            {
                var revitLanguage = revitApiProvider.GetCurrentRevitLanguage();
                // The instance method is callable here because the Revit API provider field was
                // assigned above.
                initiateWithRennetorLanguage = GetMatchingRennetorLanguage(revitLanguage);
            }
            else
            {
                initiateWithRennetorLanguage = selectedLangugage;
            }

            // A name not found in the supported list gives an index of -1, so the code lookup is
            // out of range; a code the system does not know makes the CultureInfo constructor
            // throw CultureNotFoundException.
            languageCodeUsedByLocalization = GetRennetorLanguageCode(initiateWithRennetorLanguage);
            cultureInfoUsedByLocalization = new CultureInfo(languageCodeUsedByLocalization);

            LocalizationHelper.InitializeAll(cultureInfoUsedByLocalization, rennetorLocalizationFilesFolder);
        }

        public CultureInfo GetCurrentlySelectedCultureInfo()
        {
            return cultureInfoUsedByLocalization;
        }

        public string GetCurrentlySelectedLanguage()
        {
            return languageCodeUsedByLocalization;
        }

        public IEnumerable<string> GetAvailableRennetorLanguages()
        {
            return rennetorLanguages;
        }

        public string GetMatchingRennetorLanguage(string currentRevitLanguage)
        {
            return revitApiProvider.GetMatchingRennetorLanguage(currentRevitLanguage);
        }

        public string LocalizeAndCapitalize(string key)
        {
            return LocalizationHelper.LocalizeAndCapitalize(key, false);
        }

        public string LocalizeAndCapitalizeAll(string key)
        {
            return LocalizationHelper.LocalizeAndCapitalizeAll(key);
        }
        public string LocalizeError(string key)
        {
            return LocalizationHelper.LocalizeError(key);
        }

        public string Localize(string key)
        {
            return LocalizationHelper.Localize(key);
        }

        private string GetRennetorLanguageCode(string rennetorLanguage)
        {
            // Maps by position: the name at index i of the names array gives the code at index i
            // of SupportedLanguageCodes.
            return LocalizationHelper.SupportedLanguageCodes[Array.IndexOf(rennetorLanguages, rennetorLanguage)];
        }
    }
}
