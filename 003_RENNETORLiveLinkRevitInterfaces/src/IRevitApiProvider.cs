/*
 * String queries about the host Revit application: product, versions, current and available
 * languages, add-in name, and the matching add-in language for a Revit language.
 */
using System.Collections.Generic;

namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface IRevitApiProvider
    {
        string GetRevitProduct();

        string GetCurrentRevitLanguage();

        IEnumerable<string> GetAvailableRevitLanguages();
      
        string GetMatchingRennetorLanguage(string currentRevitLanguage);

        string GetAddInName();

        string GetRevitVersion();

        string GetRevitProductVersionName();
    }
}
