/*
 * An external command that opens the synchronization settings dialog for the active document. If a
 * dialog service is set, it first warns when the document holds configurations from a version that
 * cannot be loaded. It remembers each document's save choice in a static dictionary and shows the
 * dialog through ModelCommandsHandling. When the user confirms, it writes the configurations to
 * extensible storage or clears them, depending on the chosen save setting.
 */
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.UI.Properties;

using LiveLinkForRevitUtils.ExtensibleStorageHandling;

using Transaction = Autodesk.Revit.DB.Transaction;
using Autodesk.Revit.Attributes;

namespace RENNETOR.LiveLink.Revit.UI
{
	[Transaction( TransactionMode.Manual)]
	[Regeneration( RegenerationOption.Manual)]
	class ShowSynchronizationOptionsFormCommand : IExternalCommand
	{
		public static ILocalization Localization { get; set; }

		public static IDialogUtils DialogsUtils { get; set; }

		/// <summary>
		/// Keyed by Document. On first use, a document that already holds configurations defaults
		/// to true; any other document takes SaveSelectedByDefault. Each confirmed dialog
		/// overwrites the entry.
		/// </summary>
		public static Dictionary<Document, bool> userSetSaveSettings; 

		public ShowSynchronizationOptionsFormCommand()
		{
			// The dictionary is static, so only the first instance creates it and later instances
			// reuse it.
			if (userSetSaveSettings == null) {
				userSetSaveSettings = new Dictionary<Document, bool> ();
			}
		}

		public Result Execute( ExternalCommandData commandData, ref string message,
		                       Autodesk.Revit.DB.ElementSet elements )
		{
			return CreateAndShowSynchronizationWindow(commandData.Application.ActiveUIDocument.Document);
		}

		internal static Result CreateAndShowSynchronizationWindow(Document document)
		{
			// With no DialogsUtils set, the future-version warning is skipped entirely.
			if (DialogsUtils != null && ExtensibleStorageHandler.DocumentContainsFutureVersionConfigurations(document, true)) {
				DialogsUtils.ShowInfoDialog("RENNETOR", "The_project_contains_synchronization_configurations_of_a_version_that_cannot_be_loaded", false, null);
			}
			bool anySetting = ExtensibleStorageHandler.DocumentContainsConfigurations(document, true);
			if (!userSetSaveSettings.ContainsKey(document)) {
				if (anySetting) {
					userSetSaveSettings.Add(document, true);
				} else {
					userSetSaveSettings.Add(document, Properties.Settings.Default.SaveSelectedByDefault);
				}
			}

			IModelDataProvider modelDataProvider =
				new IModelDataProviderImplementer(
					document);

			var commandsHandling = new ModelCommandsHandling(modelDataProvider,
			                                                 Localization);
			commandsHandling.DisplayConfigurations(userSetSaveSettings[document]);

			// configurationsDialogResult is nullable, and null counts as a cancel just as false
			// does.
			if ( commandsHandling.configurationsDialogResult ?? false )
			{
				bool saveSettings = commandsHandling.SaveSettings;
				userSetSaveSettings[document] = saveSettings;
				// On a confirmed dialog with saving off, any previously stored configurations are
				// cleared.
				UpdateExtensibleStorage(document, saveSettings);
				return Result.Succeeded;
			}
			return Result.Cancelled;
		}

		private static void UpdateExtensibleStorage(Document document, bool saveSettings)
		{
			if (saveSettings)
			{
				ExtensibleStorageHandler.StoreSynchronizationSettings(document, true);
			}
			else
			{
				ExtensibleStorageHandler.ClearSynchronizationSettings(document, true);
			}
		}
	}

}
