/*
 * Answers version, product and language queries from the controlled Revit application for code
 * that depends only on IRevitApiProvider. It also turns a Revit language name into the name of one
 * of the add-in's own languages, falling back to English.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using RENNETOR.LiveLink.Revit.Interfaces;
using System;
using System.Collections.Generic;

namespace RENNETOR.LiveLink.Revit
{
    /// <summary>
    /// Holds the UIControlledApplication given at startup, so every query reads the live session.
    /// </summary>
    public class RevitApiProvider : IRevitApiProvider
    {
        private readonly UIControlledApplication application;

        public RevitApiProvider(UIControlledApplication application)
        {
            this.application = application;
        }

        public string GetRevitProductVersionName()
        {
            return application.ControlledApplication.VersionName;
        }

        public string GetRevitProduct()
        {
            return application.ControlledApplication.Product.ToString();
        }

        public string GetRevitVersion()
        {
            return application.ControlledApplication.VersionNumber;
        }

        public string GetCurrentRevitLanguage()
        {
            return application.ControlledApplication.Language.ToString();
        }

        public IEnumerable<string> GetAvailableRevitLanguages()
        {
            // Lists every LanguageType member name, whether or not the add-in has a matching
            // language.
            return Enum.GetNames(typeof(Autodesk.Revit.ApplicationServices.LanguageType));
        }

        public string GetMatchingRennetorLanguage(string currentRevitLanguage)
        {
            // Enum.Parse throws if the text is not a LanguageType member name, so the input is
            // expected to come from GetCurrentRevitLanguage or GetAvailableRevitLanguages.
            var languageType = (LanguageType)System.Enum.Parse(typeof(Autodesk.Revit.ApplicationServices.LanguageType), currentRevitLanguage);
            // Default result: any case that only breaks, and any unlisted value, returns
            // "English".
            string RENNETORLanguageName = "English";
            switch (languageType)
            {
                case Autodesk.Revit.ApplicationServices.LanguageType.English_USA:
                case Autodesk.Revit.ApplicationServices.LanguageType.English_GB:
                    break;

                case Autodesk.Revit.ApplicationServices.LanguageType.German:
                    RENNETORLanguageName = "German";
                    break;

                case Autodesk.Revit.ApplicationServices.LanguageType.Spanish:
                    RENNETORLanguageName = "Spanish";
                    break;

                case Autodesk.Revit.ApplicationServices.LanguageType.French:
                    RENNETORLanguageName = "French";
                    break;

                case Autodesk.Revit.ApplicationServices.LanguageType.Italian:
                    RENNETORLanguageName = "Italian";
                    break;

                // Dutch, Czech and Polish have no own mapping and fall back to English.
                case Autodesk.Revit.ApplicationServices.LanguageType.Dutch:
                case Autodesk.Revit.ApplicationServices.LanguageType.Czech:
                case Autodesk.Revit.ApplicationServices.LanguageType.Polish:
                    break;

                case Autodesk.Revit.ApplicationServices.LanguageType.Chinese_Simplified:
                    RENNETORLanguageName = "Chinese, Simplified";
                    break;

                case Autodesk.Revit.ApplicationServices.LanguageType.Chinese_Traditional:
                    RENNETORLanguageName = "Chinese, Traditional";
                    break;

                case Autodesk.Revit.ApplicationServices.LanguageType.Japanese:
                    RENNETORLanguageName = "Japanese";
                    break;

                case Autodesk.Revit.ApplicationServices.LanguageType.Korean:
                    RENNETORLanguageName = "Korean";
                    break;

                // These languages, Unknown and any other value also give "English"; for example,
                // "Russian" parses to LanguageType.Russian and returns "English".
                case Autodesk.Revit.ApplicationServices.LanguageType.Russian:
                case Autodesk.Revit.ApplicationServices.LanguageType.Hungarian:
                case Autodesk.Revit.ApplicationServices.LanguageType.Brazilian_Portuguese:
                case Autodesk.Revit.ApplicationServices.LanguageType.Unknown:
                default:
                    break;
            }
            return RENNETORLanguageName;
        }

        public string GetAddInName()
        {
            // Reads the add-in name from the active add-in id.
            return application.ActiveAddInId.GetAddInName();
        }
    }
}
