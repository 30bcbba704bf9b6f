/*
 * Localization service that lists available languages and reports the current language and
 * culture. It offers four key-to-string lookups, one of them for errors, and exposes a logger and
 * paths.
 */
using System.Collections.Generic;
using System.Globalization;

namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface ILocalization
    {
        IEnumerable<string> GetAvailableRennetorLanguages();

        ILogger Logger { get; }

        IRennetorPaths RennetorPaths { get; }

        string LocalizeAndCapitalize(string key);

        string LocalizeAndCapitalizeAll(string key);

        string LocalizeError(string key);

        string Localize(string key);

        string GetCurrentlySelectedLanguage();
        CultureInfo GetCurrentlySelectedCultureInfo();
    }
}
