/*
 * Shows a modal preferences dialog over the Revit window and writes the user's choices to the
 * add-in's saved settings. Execute fills a PreferencesViewModel from Properties.Settings, the
 * static VersionHandler and Localization, then wires its OK, Cancel and Help callbacks back to
 * this command. It takes a snapshot of the starting values and blocks in ShowDialog. The callbacks
 * run while the dialog is open and set the result field that Execute returns afterwards. On OK the
 * settings are saved, and when the language or version choices differ from the snapshot the user
 * is told a restart is needed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.Interfaces.VersionHandling;
using RENNETOR.LiveLink.Revit.WPF;
using RENNETOR.LiveLink.Revit.WPF.ViewModels;

namespace RENNETOR.LiveLink.Revit.UI
{
    /// <summary>
    /// The command state lives in instance fields because the view model callbacks need the window
    /// and view model while Execute is blocked in ShowDialog.
    /// </summary>
    [Transaction(TransactionMode.Automatic), Regeneration(RegenerationOption.Manual)]
    class ShowPreferencesViewCommand : IExternalCommand
    {
        /// <summary>
        /// An <see cref="ILocalization"/> interface uses to localize the
        /// the RENNETOR Multiphysics Revit Add-In.
        /// </summary>
        public static ILocalization Localization { get; set; }

        /// <summary>
        /// An <see cref="IDialogUtils"/> to use to show and write dialogs.
        /// </summary>
        public static IDialogUtils DialogsUtils { get; set; }

        /// <summary>
        /// An <see cref="IVersionHandler"/> useses to handle different versions.
        /// </summary>
        public static IVersionHandler VersionHandler { get; set; }

        /// <summary>
        /// Snapshot taken before the dialog opens and compared with the values present on OK to
        /// decide whether to show the restart notice.
        /// </summary>
        PreferenceSettings oldPreferenceSettings;
        /// <summary>
        /// Reset to Cancelled at the start of each run, and only ApplyPreferences sets Succeeded,
        /// so closing the window any other way returns Cancelled.
        /// </summary>
        Autodesk.Revit.UI.Result result;
        // dynamic (an object field), so the class loads where WPF is missing (Mono): the ribbon sets its statics at start-up
        dynamic window;
        PreferencesViewModel preferencesViewModel;

        /// <summary>
        /// Execute function Rennetor Prefences command as an external Revit command.
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            result = Autodesk.Revit.UI.Result.Cancelled;
            // Localization is used here without a null check, so it must be assigned before the
            // command runs.
            window = WindowsUtils.CreateRennetorGuiWindow("RENNETOR " + Localization.Localize("Preferences"));
            window.SizeToContent = SizeToContent.WidthAndHeight;
            preferencesViewModel = new PreferencesViewModel();
            preferencesViewModel.Localize(Localization);

            if (VersionHandler != null)
            {
                // With more than one installed version the user may choose among all installed
                // names. The preselected name is the stored selection if there is one, otherwise
                // the current version; for example, with two installs and no stored selection the
                // current version's name is shown.
                if (VersionHandler.GetInstalledVersions().Count() > 1)
                {
                    preferencesViewModel.CanUserSelectLiveLinkVersions = true;
                    preferencesViewModel.SelectLiveLinkVersion = Properties.Settings.Default.SelectLiveLinkVersion;
                    preferencesViewModel.SelectableLiveLinkVersions = VersionHandler.GetInstalledVersions().Select(llv => llv.Name).ToList();

                    if (VersionHandler.HasSelectedVersion())
                    {
                        preferencesViewModel.SelectedLiveLinkVersion = VersionHandler.GetSelectedVersion().Name;
                    }
                    else
                    {
                        preferencesViewModel.SelectedLiveLinkVersion = VersionHandler.GetCurrentVersion().Name;
                    }
                }
                else if (VersionHandler.GetInstalledVersions().Count() == 1)
                {
                    // With exactly one installed version only that name is offered and the saved
                    // SelectLiveLinkVersion flag is forced off. With zero installed versions
                    // neither branch runs and the view model keeps its defaults.
                    preferencesViewModel.SelectableLiveLinkVersions = VersionHandler.GetInstalledVersions().Select(llv => llv.Name).ToList();

                    preferencesViewModel.SelectedLiveLinkVersion = VersionHandler.GetCurrentVersion().Name;
                    preferencesViewModel.SelectLiveLinkVersion = false;
                    Properties.Settings.Default.SelectLiveLinkVersion = false;
                }
            }
            else
            {
                preferencesViewModel.CanUserSelectLiveLinkVersions = false;
                preferencesViewModel.SelectLiveLinkVersion = false;
            }

            // Applied after the version branches, so the saved flag sets the final value in every
            // case, including when VersionHandler is null.
            preferencesViewModel.SelectLiveLinkVersion = Properties.Settings.Default.SelectLiveLinkVersion;
            preferencesViewModel.SaveSelectedByDefault = Properties.Settings.Default.SaveSelectedByDefault;



            if (Localization != null)
            {
                preferencesViewModel.Languages = Localization.GetAvailableRennetorLanguages().ToList();
            }
            else
            {
                // Without a localizer the only language offered is English.
                preferencesViewModel.Languages = new List<string>() { "English" };
            }


            preferencesViewModel.UseSameLanguageAsRevit = Properties.Settings.Default.UseSameLanguageAsRevit;
            preferencesViewModel.SelectedLanguage = Properties.Settings.Default.SelectedLanguage;
            preferencesViewModel.OnOk = ApplyPreferences;
            preferencesViewModel.OnCancel = CancelPreferences;
            preferencesViewModel.OnHelp = OnHelp;

            var preferencesView = new PreferencesView(preferencesViewModel);
            window.Content = preferencesView;

            // Taken after every value is loaded into the view model and before the dialog shows,
            // so it reflects the starting state.
            oldPreferenceSettings = GetPreferenceSettings();

            var helper = new WindowInteropHelper(window);
            // Makes Revit's main window the owner, so the dialog stays above it and is tied to it.
            helper.Owner = LiveLinkForRevitUtils.ViewUtils.GetRevitWindowHandle();

            // Blocks until the window closes; ApplyPreferences or CancelPreferences set result
            // during this call.
            window.ShowDialog();

            return result;
        }

        PreferenceSettings GetPreferenceSettings()
        {
            // UseHighestVersion is stored as the negation of SelectLiveLinkVersion.
            // SaveSelectedByDefault is captured, but IsMatch does not compare it.
            return new PreferenceSettings(preferencesViewModel.SaveSelectedByDefault,
                preferencesViewModel.SelectedLanguage,
                preferencesViewModel.SelectedLiveLinkVersion,
                !preferencesViewModel.SelectLiveLinkVersion,
                preferencesViewModel.UseSameLanguageAsRevit);
        }

        void ApplyPreferences()
        {
            Properties.Settings.Default.SaveSelectedByDefault = preferencesViewModel.SaveSelectedByDefault;
            Properties.Settings.Default.UseSameLanguageAsRevit = preferencesViewModel.UseSameLanguageAsRevit;
            Properties.Settings.Default.SelectedLanguage = preferencesViewModel.SelectedLanguage;

            // Version settings are kept only when a handler exists and the user was allowed to
            // choose. Otherwise the selection flag is saved as false and, when a handler exists,
            // any stored selection is cleared.
            if (VersionHandler != null)
            {
                if (preferencesViewModel.CanUserSelectLiveLinkVersions)
                {
                    Properties.Settings.Default.SelectLiveLinkVersion = preferencesViewModel.SelectLiveLinkVersion;
                    if (preferencesViewModel.SelectLiveLinkVersion)
                    {
                        // The stored selection changes only for a non-empty name that differs from
                        // the current selection, or when no selection is stored yet. Choosing the
                        // already selected name leaves VersionHandler untouched, and a name not
                        // found among the installed versions is ignored.
                        if (!string.IsNullOrEmpty(preferencesViewModel.SelectedLiveLinkVersion)
                            && ((VersionHandler.HasSelectedVersion()
                            && VersionHandler.GetSelectedVersion().Name != preferencesViewModel.SelectedLiveLinkVersion)
                            || !VersionHandler.HasSelectedVersion()))
                        {
                            var selectedVersion = VersionHandler.GetInstalledVersions().Where(llv => llv.Name == preferencesViewModel.SelectedLiveLinkVersion).FirstOrDefault();

                            if (selectedVersion != null)
                            {
                                VersionHandler.SetSelectedVersion(selectedVersion);
                            }
                        }
                    }
                    else
                    {
                        VersionHandler.ClearSelectedLiveLinkVersion();
                    }
                }
                else
                {
                    Properties.Settings.Default.SelectLiveLinkVersion = false;
                    VersionHandler.ClearSelectedLiveLinkVersion();
                }
            }
            else
            {
                Properties.Settings.Default.SelectLiveLinkVersion = false;
            }

            // Writes every setting changed above in one call, before result is marked Succeeded.
            Properties.Settings.Default.Save();
            result = Autodesk.Revit.UI.Result.Succeeded;
            window.Close();
            // The new snapshot must be read before the view model reference is cleared on the next
            // line, since GetPreferenceSettings reads from it.
            var preferenceSettings = GetPreferenceSettings();
            preferencesViewModel = null;

            // For example, switching the language from English to German makes IsMatch false and
            // shows the restart notice, while toggling only SaveSelectedByDefault does not.
            if (DialogsUtils != null && !oldPreferenceSettings.IsMatch(preferenceSettings))
            {
                DialogsUtils.ShowInfoDialog("RENNETOR", "Revit_needs_to_be_restarted_for_the_change_to_take_effect", false, null);
            }
        }

        void CancelPreferences()
        {
            // Saved settings are left as they were and the command reports Cancelled.
            window.Close();
            result = Autodesk.Revit.UI.Result.Cancelled;
        }

        void OnHelp()
        {
            try
            {
                HelpContents.OpenHelpDesk();
            }
            catch (System.Exception ex)
            {
                // Help failures are logged through the version handler's logger when both exist
                // and are otherwise ignored, so the dialog stays open either way.
                if (VersionHandler != null && VersionHandler.Logger != null)
                {
                    VersionHandler.Logger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Plain value holder for the preference choices, used to detect changes that need a
        /// restart.
        /// </summary>
        public class PreferenceSettings
        {
            public bool SaveSettingsByDefault { get; set; }
            public string Language { get; set; }
            public bool UseSameLanguageAsRevit { get; set; }
            public string SelectedVersion { get; set; }
            public bool UseHighestVersion { get; set; }

            public PreferenceSettings(bool saveSettingsByDefault,
                string language, string selectedVersion,
                bool useHighestVersion,
                bool useSameLanguageAsRevit)
            {
                UseSameLanguageAsRevit = useSameLanguageAsRevit;
                UseHighestVersion = useHighestVersion;
                SelectedVersion = selectedVersion;
                SaveSettingsByDefault = saveSettingsByDefault;
                Language = language;
            }

            /// <summary>
            /// Returns true only when all four restart-relevant values agree. Strings compare by
            /// value, and two null names count as equal.
            /// </summary>
            public bool IsMatch(PreferenceSettings preferenceSettings)
            {
                //Ignore save settings
                if (this.UseSameLanguageAsRevit != preferenceSettings.UseSameLanguageAsRevit ||
                    this.UseHighestVersion != preferenceSettings.UseHighestVersion ||
                    this.SelectedVersion != preferenceSettings.SelectedVersion ||
                    this.Language != preferenceSettings.Language)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
