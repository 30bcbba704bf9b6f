/*
 * Builds the add-in's ribbon tab and panel when constructed, and can load the One Window assembly
 * found beside this one. The constructor creates Localization before calling AddRibbon, because
 * AddRibbon localizes the tab name and button captions. Each button's command class is first given
 * its dependencies through static properties. After construction, InitializeOneWindow loads the
 * One Window handler through CreateOneWindowDockablePanes and then starts it.
 * StartOneWindowCommand reads and sets the static StartOneWindow and OneWindowIsStarted flags.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.Interfaces.VersionHandling;
using LiveLinkForRevitUtils;
using LiveLinkForRevitUtils.OneWindowInterfaces;
using application = Autodesk.Revit.UI.UIControlledApplication;
using resources = RENNETOR.LiveLink.Revit.UI.Properties.Resources;
using settings = RENNETOR.LiveLink.Revit.UI.Properties.Settings;

namespace RENNETOR.LiveLink.Revit.UI
{
	public class RibbonHandler
	{
		private readonly IRennetorPaths rennetorPaths;
		private readonly IDialogUtils dialogUtils;
		private UIControlledApplication uiControlledApplication;
		/// <summary>
		/// StartOneWindowCommand sets this to true only while OneWindowIsStarted is false; neither
		/// flag is changed inside this class.
		/// </summary>
		public static bool StartOneWindow = false;
		public static bool OneWindowIsStarted = false;

		/// <summary>
		/// Static, so the handler stays shared beyond this instance. It stays null unless the One
		/// Window DLL exists when CreateOneWindowDockablePanes runs, which is why
		/// InitializeOneWindow uses a null-conditional call.
		/// </summary>
		private static IOneWindowHandler oneWindowHandler;

		/// <summary>
		/// Set in AddRibbon to a file in the executing assembly's directory.
		/// CreateOneWindowDockablePanes reads it, so it needs the constructor to have run first.
		/// </summary>
		private FileInfo oneWindowForRevitDll;


		/// <summary>
		/// Static hooks with public setters that this class never assigns or invokes.
		/// </summary>
		public static Action<ConfigurationSettings> SynchronizationOptionsChanged
		{
			get;
			set;
		}

		public static Func<IConfigurationSettings> GetSynchronizationOptions { get; set; }

		public ILocalization Localization { get; private set; }

		public RibbonHandler( UIControlledApplication uiControlledApplication, IRennetorPaths rennetorPaths, IRevitApiProvider revitApiProvider, IVersionHandler versionHandler, IDialogUtils dialogUtils )
		{

			this.rennetorPaths = rennetorPaths;
			this.dialogUtils = dialogUtils;
			this.versionHandler = versionHandler;
			this.uiControlledApplication = uiControlledApplication;
			// The language comes from saved user settings: whether to follow Revit's language, and
			// otherwise which language was selected.
			this.Localization = new Localization( revitApiProvider, rennetorPaths, rennetorPaths.Logger, settings.Default.UseSameLanguageAsRevit, settings.Default.SelectedLanguage );

			HelpContents.RennetorPaths = rennetorPaths;
			AddRibbon();
		}

		private void AddRibbon()
		{
			// The same localized string names both the tab and the panel inside it.
			string tabName = this.Localization.Localize("RENNETOR_Multiphysics");

			uiControlledApplication.CreateRibbonTab(tabName);
			ribbonPanel = uiControlledApplication.CreateRibbonPanel(tabName, tabName);

			const string dllName = "Rennetor.OneWindow.Revit.dll";

			oneWindowForRevitDll = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), dllName));

			//Synchronization Settings
			ShowSynchronizationOptionsFormCommand.Localization = Localization;
			// Revit creates command objects from the assembly path and class name in
			// PushButtonData, so dependencies are handed over through static properties set before
			// the buttons exist.
			ShowSynchronizationOptionsFormCommand.DialogsUtils = dialogUtils;
			PushButtonData synchronizationOptionsFormCommandData =
				new PushButtonData("ShowSynchronizationOptionsFormCommand",
					this.Localization.LocalizeAndCapitalizeAll("Synchronization_Settings"),
					typeof (RibbonHandler).Assembly.Location,
					typeof (ShowSynchronizationOptionsFormCommand).FullName);
			// The Synchronization Settings, Preferences and Help buttons all share this
			// availability class.
			synchronizationOptionsFormCommandData.AvailabilityClassName = typeof(SynchronizationFormCommandAvailability).FullName;
			synchronizationOptionsFormCommandData.Image = ImageUtils.ConertBitmapToSource(resources.geom_bidirectional);
			synchronizationOptionsFormCommandData.LargeImage = ImageUtils.ConertBitmapToSource(resources.geom_bidirectional_32);
			// AddItem returns a RibbonItem; the cast keeps it as a PushButton.
			showSyncWindowButton = ribbonPanel.AddItem( synchronizationOptionsFormCommandData ) as PushButton;

			//Preferences
			ShowPreferencesViewCommand.Localization = Localization;
			ShowPreferencesViewCommand.DialogsUtils = dialogUtils;
			PushButtonData preferencesViewCommandData = new PushButtonData("ShowPreferencesViewCommand",
				 this.Localization.LocalizeAndCapitalizeAll("Preferences"),
				 typeof (RibbonHandler).Assembly.Location, typeof(ShowPreferencesViewCommand).FullName);
			// When versionHandler is null, the command's static VersionHandler is left as it was.
			if (versionHandler != null)
			{
				ShowPreferencesViewCommand.VersionHandler = versionHandler;
			}
			preferencesViewCommandData.AvailabilityClassName = typeof(SynchronizationFormCommandAvailability).FullName;
			preferencesViewCommandData.Image = ImageUtils.ConertBitmapToSource(resources.preferences);
			preferencesViewCommandData.LargeImage = ImageUtils.ConertBitmapToSource(resources.preferences_32);
			// The Help button below is assigned to this same field, so after AddRibbon the field
			// refers to the Help button.
			createSyncrhonizationViewButton = ribbonPanel.AddItem(preferencesViewCommandData) as PushButton;
			

			//Help 
			ShowHelpViewCommand.Logger = rennetorPaths.Logger;
			
			PushButtonData helpViewCommandData = new PushButtonData("ShowHelpViewCommand",
				 this.Localization.LocalizeAndCapitalizeAll("Help"),
				 typeof(RibbonHandler).Assembly.Location, typeof(ShowHelpViewCommand).FullName);
			helpViewCommandData.AvailabilityClassName = typeof(SynchronizationFormCommandAvailability).FullName;
			helpViewCommandData.Image = ImageUtils.ConertBitmapToSource(resources.help_desk);
			helpViewCommandData.LargeImage = ImageUtils.ConertBitmapToSource(resources.help_desk_32);
			createSyncrhonizationViewButton = ribbonPanel.AddItem(helpViewCommandData) as PushButton;
			
			// The One Window button is added only when the DLL is present. Its caption is a fixed
			// English string, and it sets no availability class.
			if ( oneWindowForRevitDll.Exists )
			{
				var onewindow = new PushButtonData
					( "StartOneWindowCommand", "Start One Window ",
						typeof( RibbonHandler ).Assembly.Location, typeof( StartOneWindowCommand ).FullName )
				{
					Image = ImageUtils.ConertBitmapToSource( resources.rennetor_small ),
					LargeImage = ImageUtils.ConertBitmapToSource( resources.rennetor_medium )
				};
				ribbonPanel.AddItem( onewindow );
			}
		}

		private readonly IVersionHandler versionHandler;
		private RibbonPanel ribbonPanel;
		private PushButton createSyncrhonizationViewButton;
		private PushButton showSyncWindowButton;

		/// <summary>
		/// Loads the type by its full name from the DLL file. The name match is case-sensitive, and
		/// the registrator is passed as the only constructor argument. The result comes back as a
		/// handle that must be unwrapped. The handler then registers a dockable pane with the id
		/// "modeltree".
		/// </summary>
		public void CreateOneWindowDockablePanes()
		{
			DockablePanesRegistrator registrator = new DockablePanesRegistrator( uiControlledApplication );
			if ( oneWindowForRevitDll.Exists )
			{
				var handle = Activator.CreateInstanceFrom( oneWindowForRevitDll.FullName,
				                                           "Rennetor.OneWindow.Revit.OneWindowHandler",
				                                           false, BindingFlags.CreateInstance, null,
				                                           new object[] { registrator }, null, null );
				oneWindowHandler = handle.Unwrap() as IOneWindowHandler;
				oneWindowHandler.CreateDockablePane( "modeltree" );
			}
		}

		/// <summary>
		/// Panes are registered before the handler is started. If the DLL is missing, the handler
		/// stays null and starting is skipped.
		/// </summary>
		public void InitializeOneWindow()
		{
			CreateOneWindowDockablePanes();
			oneWindowHandler?.StartOneWindow();
		}
	}
}
