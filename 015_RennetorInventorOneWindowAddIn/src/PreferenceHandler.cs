/*
 * Keeps four boolean save options in step between the user settings and the preferences store, in
 * both directions. PreferenceChanged applies an incoming preference to Settings and saves it.
 * UpdateSettings writes all four options, saves them and pushes them out through
 * SyncSettingsToPreferences. The static m_isSyncingToPreferences flag is raised during the push,
 * so PreferenceChanged calls arriving meanwhile return without touching the settings.
 */
using System;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using Rennetor.InventorOneWindowAddIn.Properties;

namespace Rennetor.InventorOneWindowAddIn
{
    internal class PreferenceHandler : PreferenceHandlerBase
    {
        /// <summary>
        /// True only inside SyncSettingsToPreferences, and reset in its finally block even after a
        /// failure.
        /// </summary>
        public static bool m_isSyncingToPreferences = false;
        /// <summary>
        /// Applies a changed save preference to the settings.
        /// </summary>
        public static string PreferenceChanged(string[] args)
        {
            try
            {
                if (m_isSyncingToPreferences)
                {
                    return "";
                }
                // args[0] is the preference name and args[1] its value; fewer than two entries are
                // ignored.
                if (args.Length < 2) { return ""; }
                // Names not starting with "save" are ignored. A save name outside the four cases
                // still reaches Settings.Save with nothing changed.
                if (args[0].StartsWith("save")){
                    string preference = args[0];
                    // Only "off", after trimming and in any case, turns an option off. " OFF "
                    // gives false, while "on", "true", an empty value or any other text gives
                    // true.
                    string boolVal = args[1].ToLower().Trim();
                    switch (preference)
                    {
                        case "save.invfile.saveinvfile":
                            if (boolVal == "off")
                            {
                                Settings.Default.SaveInvFile = false;
                            }
                            else
                            {
                                Settings.Default.SaveInvFile = true;
                            }
                            break;
                        case "save.invfile.savemphpath":
                            if (boolVal == "off")
                            {
                                Settings.Default.EmbedPathInInvFile = false;
                            }
                            else
                            {
                                Settings.Default.EmbedPathInInvFile = true;
                            }
                            break;
                        case "save.mphfile.embedinvfile":
                            if (boolVal == "off")
                            {
                                Settings.Default.EmbedInvFileInMph = false;
                            }
                            else
                            {
                                Settings.Default.EmbedInvFileInMph = true;
                            }
                            break;
                        case "save.optionsdialog.showwhensave":
                            if (boolVal == "off")
                            {
                                Settings.Default.ShowSaveOptionsDialog = false;
                            }
                            else
                            {
                                Settings.Default.ShowSaveOptionsDialog = true;
                            }
                            break;

                    }
                    Settings.Default.Save();
                }


            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }


            // Always returns an empty string, whether the change was applied, ignored or failed.
            return "";
        }

        /// <summary>
        /// Saves the settings before syncing them, so they persist even if the push to preferences
        /// fails and is only logged.
        /// </summary>
        public static void UpdateSettings(bool saveInvFile, bool embedPathInInvFile, bool embedInvFileInMph,
            bool showSaveOptionsDialog)
        {
            if (saveInvFile)
            {
                Settings.Default.SaveInvFile = true;
            }
            else
            {
                Settings.Default.SaveInvFile = false;
            }
            if (embedPathInInvFile)
            {
                Settings.Default.EmbedPathInInvFile = true;
            }
            else
            {
                Settings.Default.EmbedPathInInvFile = false;
            }
            if (embedInvFileInMph)
            {
                Settings.Default.EmbedInvFileInMph = true;
            }
            else
            {
                Settings.Default.EmbedInvFileInMph = false;
            }
            if (showSaveOptionsDialog)
            {
                Settings.Default.ShowSaveOptionsDialog = true;
            }
            else
            {
                Settings.Default.ShowSaveOptionsDialog = false;
            }
            Settings.Default.Save();
            SyncSettingsToPreferences();
        }

        /// <summary>
        /// Writes each setting as a BooleanProp preference with "True" or "False", then calls
        /// CsCommands.SavePreferences. Exceptions are logged, not rethrown.
        /// </summary>
        public static void SyncSettingsToPreferences()
        {
            m_isSyncingToPreferences = true;
            try
            {
                if (Settings.Default.SaveInvFile)
                {
                    SetPreference("save.invfile.saveinvfile",
                        "BooleanProp", "True");
                }
                else
                {
                    SetPreference("save.invfile.savemphpath",
                        "BooleanProp", "False");
                    SetPreference("save.invfile.saveinvfile", "BooleanProp", "False");
                }
                if (Settings.Default.EmbedPathInInvFile)
                {
                    SetPreference("save.invfile.savemphpath",
                        "BooleanProp", "True");
                }
                else
                {
                    SetPreference("save.invfile.savemphpath", "BooleanProp",
                        "False");
                }
                if (Settings.Default.EmbedInvFileInMph)
                {
                    SetPreference("save.mphfile.embedinvfile",
                        "BooleanProp", "True");
                }
                else
                {
                    SetPreference("save.mphfile.embedinvfile", "BooleanProp",
                        "False");
                }
                if (Settings.Default.ShowSaveOptionsDialog)
                {
                    SetPreference("save.optionsdialog.showwhensave",
                        "BooleanProp", "True");
                }
                else
                {
                    SetPreference("save.optionsdialog.showwhensave",
                        "BooleanProp", "False");
                }
                CsCommands.SavePreferences.Invoke();
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
            finally
            {
                m_isSyncingToPreferences = false;
            }
        }
    }
}
