/*
 * Holds the state of the preferences panel: the interface language choice, the plug-in version
 * choice and whether project settings are saved by default, plus the captions shown beside them.
 * Captions start as English field defaults and are replaced when Localize runs, so Localize should
 * run before the panel is shown. Each editable property raises PropertyChanged on set through
 * NotifyPropertyChanged, so the bound controls in PreferencesView refresh. Caption properties are
 * read-only and raise nothing, so their text must be final before bindings read them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RENNETOR.LiveLink.Revit.WPF
{
    using RENNETOR.LiveLink.Revit.Interfaces;

    public class PreferencesViewModel : WPF.ViewModels.ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Caption defaults, used until Localize replaces them with looked-up text.
        /// </summary>
        string saveSettingsInProjectGroupText = "Save settings in project";

        string saveSelectedByDefaultText = "Selected by default";
        string versionLabelText = "Version";
        string livelinkVersionText = "LiveLink Version";
        string useHighestLiveLinkText = "Use highest version";

        /// <summary>
        /// Backing fields for the bound selections; every setter below stores the value and
        /// notifies, even when the value is unchanged.
        /// </summary>
        bool canUserSelectLiveLinkVersions;
        string selectedLiveLinkVersion;
        List<string> selectableLiveLinkVersions;
        bool selectLiveLinkVersion;

        string languageGroupText = "Language";
        string useSameLanguageAsRevitText = "Use same as Revit";

        string selectedLanguage;
        List<string> languages;
        bool useSameLanguageAsRevit;

        bool saveSelectedByDefault;

        /// <summary>
        /// Button captions use their current values as lookup keys, while the other captions use
        /// fixed keys whatever their current values are.
        /// </summary>
        public void Localize(ILocalization localization)
        {
            CancelButtonText = localization.Localize(CancelButtonText);
            OkButtonText = localization.Localize(OkButtonText);
            HelpButtonText = localization.Localize(HelpButtonText);

            saveSettingsInProjectGroupText = localization.Localize("Save_settings_in_project");
            saveSelectedByDefaultText = localization.Localize("Selected_by_default");
            useHighestLiveLinkText = localization.Localize("Use_highest_version");
            versionLabelText = localization.Localize("Version");
            livelinkVersionText = localization.Localize("LiveLink_version");
            languageGroupText = localization.Localize("Language");
            useSameLanguageAsRevitText = localization.Localize("Use_same_as_Revit");
        }
            
        public string SaveSettingsInProjectGroupText
        {
            get { return saveSettingsInProjectGroupText; }
        }

        public string UseHighestLiveLinkText
        {
            get { return useHighestLiveLinkText; }
        }

        /// <summary>
        /// Appends a colon for use as a label, e.g. a localized "Version" becomes "Version:".
        /// </summary>
        public string VersionLabelText
        {
            get { return versionLabelText + ":"; }
        }

        public string LiveLinkVersionText
        {
            get { return livelinkVersionText; }
        }

        public string SaveSelectedByDefaultText
        {
            get { return saveSelectedByDefaultText; }
        }


        /// <summary>
        /// Reuses the language group caption with a colon added, so the header and the label always
        /// show the same localized word.
        /// </summary>
        public string LanguageLabelText
        {
            get { return languageGroupText + ":"; }
        }

        public string LanguageGroupText
        {
            get { return languageGroupText; }
        }

        public string UseSameLanguageAsRevitText
        {
            get { return useSameLanguageAsRevitText; }
        }

        /// <summary>
        /// Bound to the version group's IsEnabled, so false greys out the whole version section.
        /// </summary>
        public bool CanUserSelectLiveLinkVersions
        {
            get { return canUserSelectLiveLinkVersions; }
            set
            {
                canUserSelectLiveLinkVersions = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName((PreferencesViewModel pvm) => pvm.CanUserSelectLiveLinkVersions));
            }
        }

        public string SelectedLiveLinkVersion
        {
            get { return selectedLiveLinkVersion; }
            set
            {
                selectedLiveLinkVersion = value;
                NotifyPropertyChanged(
                    MemberInfoUtility.GetPropertyName((PreferencesViewModel pvm) => pvm.SelectedLiveLinkVersion));
            }
        }

        /// <summary>
        /// Replacing the list notifies bound controls, but adding to or removing from the same List
        /// does not, since List raises no collection events.
        /// </summary>
        public List<string> SelectableLiveLinkVersions
        {
            get { return selectableLiveLinkVersions; }
            set
            {
                selectableLiveLinkVersions = value;
                NotifyPropertyChanged(
                    MemberInfoUtility.GetPropertyName((PreferencesViewModel pvm) => pvm.SelectableLiveLinkVersions));
            }
        }

        /// <summary>
        /// Bound to the version combo box's IsEnabled, separately from the group switch
        /// CanUserSelectLiveLinkVersions.
        /// </summary>
        public bool SelectLiveLinkVersion
        {
            get { return selectLiveLinkVersion; }
            set
            {
                selectLiveLinkVersion = value;
                NotifyPropertyChanged(
                    MemberInfoUtility.GetPropertyName((PreferencesViewModel pvm) => pvm.SelectLiveLinkVersion));
            }
        }
        

        public bool UseSameLanguageAsRevit
        {
            get { return useSameLanguageAsRevit; }
            set
            {
                useSameLanguageAsRevit = value;
                NotifyPropertyChanged(
                    MemberInfoUtility.GetPropertyName((PreferencesViewModel pvm) => pvm.UseSameLanguageAsRevit));
            }
        }

        public bool SaveSelectedByDefault
        {
            get { return saveSelectedByDefault; }
            set
            {
                saveSelectedByDefault = value;
                NotifyPropertyChanged(
                    MemberInfoUtility.GetPropertyName((PreferencesViewModel pvm) => pvm.SaveSelectedByDefault));
            }
        }

        public List<string> Languages
        {
            get { return languages; }
            set
            {
                languages = value;
                NotifyPropertyChanged(MemberInfoUtility.GetPropertyName((PreferencesViewModel pvm) => pvm.Languages));
            }
        }

        public string SelectedLanguage
        {
            get { return selectedLanguage; }
            set
            {
                selectedLanguage = value;
                NotifyPropertyChanged(
                    MemberInfoUtility.GetPropertyName((PreferencesViewModel pvm) => pvm.SelectedLanguage));
            }
        }

        public PreferencesViewModel()
        {
        }

        /// <summary>
        /// Because the class lists INotifyPropertyChanged itself, the interface exposes this new
        /// event, and it is the event NotifyPropertyChanged raises.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every caller here passes a name explicitly; the CallerMemberName default applies only
        /// when no argument is given.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string info = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
