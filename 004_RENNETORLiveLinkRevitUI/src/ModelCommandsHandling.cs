/*
 * Runs the synchronization-settings dialog and keeps a working XML copy of the configuration nodes
 * in step with the configuration list shown in the view model. DisplayConfigurations copies the
 * provider's nodes, fills the list and shows the window modally over Revit. On the first render it
 * loads the model data (rooms grouped into levels, element categories, 3D and level views) while
 * pumping the dispatcher so progress can repaint. It then fills in the default configuration and
 * validates each entry. Each edit changes both the list and the XML copy, matched by Id, and only
 * OK writes the copy back to the provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;

using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.WPF;
using RENNETOR.LiveLink.Revit.WPF.ViewModels;

using LiveLinkForRevitUtils;
using System.Windows.Interop;
using System.Windows.Threading;

using AssocConfiguration = LiveLinkForRevitUtils.AssocHandling.Configuration;

namespace RENNETOR.LiveLink.Revit.UI
{
	/// <summary>
	/// Holds one dialog session; modelData must be loaded before configurations are created,
	/// duplicated or edited, because those paths read its levels and categories.
	/// </summary>
	internal class ModelCommandsHandling
	{
		// while we don't have application property to allow for localization, have these hardcoded for now
		const string configurationsWindowTitle = "Synchronization_Settings";
		const string newFromViewWindowTitle = "Select_View";
		
		Window configurationsWindow;
		Window configurationSettingsWindow;
		readonly ILogger logger;
		Window newFromViewWindow;
		
		ConfigurationsView configurationsView;
		ConfigurationsViewModel configurationsViewModel;
		ConfigurationSettingsViewModel configurationSettingsViewModel;
		/// <summary>
		/// Holds what ShowDialog returned; it is true only when ApplyConfigurations set
		/// DialogResult before closing.
		/// </summary>
		internal bool? configurationsDialogResult;
		/// <summary>
		/// Makes the load in the ContentRendered handler run at most once per instance.
		/// </summary>
		bool dataIsLoaded = false;
		/// <summary>
		/// Working copy of the provider's nodes; edits go here and reach the provider only through
		/// ApplyConfigurations.
		/// </summary>
		XDocument tempConfigurations;

		readonly IModelDataProvider modelDataProvider;

		public ModelCommandsHandling(IModelDataProvider modelDataProvider, ILocalization localization)
		{
			Localization = localization;
			logger = localization.Logger;
			this.modelDataProvider = modelDataProvider;
			// Captured once so DisplayConfigurations can make the Revit main window the owner of
			// the WPF dialog.
			RevitWindowHandle = LiveLinkForRevitUtils.ViewUtils.GetRevitWindowHandle();
		}

		public IntPtr RevitWindowHandle { get; private set; }

		/// <summary>
		/// Null until LoadData has run.
		/// </summary>
		ModelData modelData;

		public bool SaveSettings
		{
			get
			{
				// Reads the view model, so it only has a value after DisplayConfigurations has
				// created it.
				return configurationsViewModel.SaveSettings;
			}
		}
		
		/// <summary>
		/// Called from LaunchDataLoad with the view model as progress presenter; it builds levels
		/// from rooms, then categories from the elements the provider finds for those rooms.
		/// </summary>
		public void LoadData(IProgressPresenter progressPresenter)
		{
			var rooms = modelDataProvider.GetRooms();
			var levels = new List<LevelInfo>();
			foreach (var j in rooms.GroupBy(r => r.Level))
			{
				var li = new LevelInfo();
				var itemKey = j.Key;
				li.LevelId = itemKey;
				li.Rooms = new System.Collections.ObjectModel.ObservableCollection<RoomInfo>(j.Select(r =>
				{
					// This runs while the ObservableCollection constructor enumerates the rooms,
					// so the level's UniqueId ends up as the last room's LevelUniqueId.
					li.UniqueId = r.LevelUniqueId;
					string[] numbersArray = r.Name.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
					int number = 1;
					// The room number is the last space-separated token of the name: "Office 12"
					// gives 12. "Lobby" gives 0, because a failed TryParse writes 0. The default
					// of 1 only survives an empty or all-space name.
					if (numbersArray.Length > 0) int.TryParse(numbersArray[(numbersArray.Length - 1)], out number);
					return new RoomInfo { Name = r.Name, LevelId = itemKey, LevelName = r.LevelName, UniqueId = r.UniqueId, RoomNumber = number };
				}));
				// Safe to index because GroupBy never yields an empty group; the level name comes
				// from its first room.
				li.Name = li.Rooms[0].LevelName;
				levels.Add(li);
			}	
			
			var categories = new Dictionary<int, CategoryInfo>();
			CategoryInfo category;
			var elements = modelDataProvider.GetElements(rooms.Select(r => r.UniqueId).ToList(), progressPresenter, this.Localization);
			var states = elements.SelectMany(e => e.Value);
			// Flattens every element state and keeps one CategoryInfo per CategoryId. The first
			// state seen supplies the name, and every category starts disabled with no selections.
			foreach (var state in states)
			{
				category = null;
				if (categories.ContainsKey(state.CategoryId))
				{
					category = categories[state.CategoryId];
				}
				else
				{
					category = new CategoryInfo { Name = state.CategoryName, CategoryId = state.CategoryId, Enabled = false, CreateSelections = false };
					categories.Add(category.CategoryId, category);
				}
			}
			// gather info from the entire project, then use Levels and Categories per configurations
			this.modelData = new ModelData(
				rooms: rooms, // aka SpatialElements of Room type
				levels: levels,
				elementInfos: elements,
				categories: categories)
			{
				// capture the list of 3D views as part of the same background task which captured all other info
				ThreeDimensionalViews = modelDataProvider.GetThreeDimensionalViews(),
				LevelViews = modelDataProvider.GetLevelViews()
			};
		}

		public void DisplayConfigurations(bool saveSettingsValue)
		{
			// The provider's node is wrapped in a new XDocument, so dialog edits do not touch the
			// provider's data until OK.
			var configurationsNode = modelDataProvider.GetConfigurationNodes();
			var configurations = configurationsNode;
			tempConfigurations = new XDocument(configurations);
			this.configurationsWindow = WindowsUtils.CreateRennetorGuiWindow(this.Localization.LocalizeAndCapitalizeAll(configurationsWindowTitle));
			this.configurationsWindow.ContentRendered += configurationsWindow_ContentRendered;
			this.configurationsViewModel = new ConfigurationsViewModel();
			this.configurationsViewModel.Localize(this.Localization);
			configurationsViewModel.SaveSettings = saveSettingsValue;
			var cs = tempConfigurations.Element(AssocConfiguration.StringForConfigurations);
			// Each Configuration child must have Name, Id and Selected elements. Selected must
			// parse as "True" or "False", or bool.Parse throws.
			foreach (var c in cs.Elements(AssocConfiguration.StringForConfiguration))
			{
				configurationsViewModel.AddConfiguration(
					name: c.Elements(AssocConfiguration.StringForName).FirstOrDefault().Value,
					id: c.Elements(AssocConfiguration.StringForId).FirstOrDefault().Value,
					selected: bool.Parse(c.Elements(AssocConfiguration.StringForSelected).FirstOrDefault().Value)

				);
			}
			// Commands stay disabled until the ContentRendered handler has loaded model data,
			// since most actions depend on it.
			configurationsViewModel.CanExecute = false;
			configurationsViewModel.OnEditConfiguration = EditConfiguration;
			configurationsViewModel.OnHelp = OnHelp;
			configurationsViewModel.OnCancel = () => this.configurationsWindow.Close();
			configurationsViewModel.OnOk = ApplyConfigurations;
			configurationsViewModel.OnNewConfiguration = NewConfiguration;
			configurationsViewModel.OnNewConfigurationFromView = NewConfigurationFromView;
			configurationsViewModel.OnPreviewConfiguration = PreviewConfiguration;
			configurationsViewModel.OnDeleteConfiguration = DeleteConfiguration;
			configurationsViewModel.OnClearAllCommand = ClearAllConfigurations;
			configurationsViewModel.OnDuplicateConfiguration = DuplicateConfiguration;
			// Static member, so the callback is shared by every view model instance rather than
			// set on this one.
			ConfigurationsViewModel.OnConfigurationNameChangedAction = ConfigurationNameChanged;
			configurationsViewModel.OnConfigurationSetActive = ConfigurationSetActive;
			configurationsView = new ConfigurationsView(configurationsViewModel);
			configurationsWindow.Content = configurationsView;
			configurationsWindow.SizeToContent = SizeToContent.WidthAndHeight;

			// code below sets owner window as Revit UI so that WPF modal window can respond accordingly
			var hWnd = RevitWindowHandle;
			{
				// WindowInteropHelper lets a raw Win32 handle own a WPF window, so the modal
				// dialog stays over Revit.
				var wndHelper = new WindowInteropHelper(configurationsWindow);
				wndHelper.Owner = hWnd;
				// Blocks until the window closes; the data load happens inside this call through
				// ContentRendered.
				configurationsDialogResult = configurationsWindow.ShowDialog();
			}
		}

		/// <summary>
		/// Hydrates the default configuration's settings from XML and fills empty selections. With
		/// no rooms and no levels selected, every level is added. With no elements selected, every
		/// category is added to both the selected and the create-selection lists. Lists that are
		/// null are left alone.
		/// </summary>
		public void UpdateDefaultConfiguration()
		{
			var defaultconf = modelDataProvider.GetDefaultConfigurationId();
			var conf = configurationsViewModel.Configurations.Where(c => c.Id == defaultconf).FirstOrDefault();
			if (conf != null)
			{
				UpdateConfigurationSettingsFromXml(conf);
				if (conf.ConfigurationSettings == null)
				{
					conf.ConfigurationSettings = ConfigurationSettings.CreateDefaultSettings();
				}
				if (conf.ConfigurationSettings.SelectedRooms != null && conf.ConfigurationSettings.SelectedRooms.Count() == 0 &&
					conf.ConfigurationSettings.SelectedLevels != null && conf.ConfigurationSettings.SelectedLevels.Count == 0)
				{
					conf.ConfigurationSettings.SelectedLevels.AddRange(modelData.Levels.Select(l => l.LevelId));
				}
				if (conf.ConfigurationSettings.SelectedElements != null && conf.ConfigurationSettings.SelectedElements.Count() == 0)
				{
					var newCategories = modelData.Categories.Select(c => c.Key);
					conf.ConfigurationSettings.SelectedCategories.AddRange(newCategories);
					conf.ConfigurationSettings.CreateCategorySelections.AddRange(newCategories);
				}
			}
		}

		void ValidateConfigurations()
		{
			foreach (var c in configurationsViewModel.Configurations)
			{
				ValidateConfiguration(c);
			}
		}

		/// <summary>
		/// IsEmpty and the warning depend on the room count read from the XML copy, not from the
		/// configuration object. The XML must therefore be updated before this is called.
		/// </summary>
		void ValidateConfiguration(Configuration configuration)
		{
			if (configuration == null)
			{
				return;
			}
			if (GetSelectedRoomsCount(configuration) == 0)
			{
				configuration.IsEmpty = true;
				configuration.WarningText = String.Format("{0}: {1}", Localization.Localize("Warning"), Localization.Localize("Empty"));
			}
			else
			{
				configuration.IsEmpty = false;
				configuration.WarningText = String.Empty;
			}
		}

		/// <summary>
		/// Order matters here. Data loads first, because the default configuration and validation
		/// read modelData. The static room-count callback is set before validation, and commands
		/// are enabled last. The handler also unsubscribes itself.
		/// </summary>
		void configurationsWindow_ContentRendered(object sender, EventArgs e)
		{
			if (!dataIsLoaded)
			{
				LaunchDataLoad();
				configurationsWindow.ContentRendered -= configurationsWindow_ContentRendered;
				UpdateDefaultConfiguration();
				ConfigurationsViewModel.GetSelectedRoomsCount = GetSelectedRoomsCount;
				ValidateConfigurations();
				configurationsViewModel.CanExecute = true;
			}
		}

		void LaunchDataLoad()
		{
			// now we set it up that our progress be notified, and we can wrap our load in a DoEvents loop
			// inside the load, the property we bind to will be updated, and be able to go across and tell the UI settings to update
			configurationsViewModel.OnProgressChange = () => DoEvents();
			configurationsViewModel.ProgressVisibility = System.Windows.Visibility.Visible;
			configurationsViewModel.ProgressValue = 0;
			// Forces layout so the progress bar appears before the blocking load starts.
			configurationsWindow.UpdateLayout();
			LoadData(configurationsViewModel);
			dataIsLoaded = true;
			configurationsViewModel.ProgressValue = 1.0;
			configurationsViewModel.ProgressVisibility = System.Windows.Visibility.Hidden;
		}

		public void DoEvents()
		{
			// Pushes a nested frame that processes queued work. A Background-priority ExitFrame
			// queued first ends the frame once higher-priority items, such as rendering and input,
			// have run.
			DispatcherFrame frame = new DispatcherFrame();
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
			new DispatcherOperationCallback(ExitFrame), frame);
			Dispatcher.PushFrame(frame);
		}

		public object ExitFrame(object f)
		{
			((DispatcherFrame)f).Continue = false;
			return null;
		}

		/// <summary>
		/// Builds a uniquely named configuration and appends its XML node with Selected false and
		/// default synchronization options. The caller adds it to the view model.
		/// </summary>
		Configuration CreateNewConfiguration(string namePrefix = null, ConfigurationSettings configurationSettings = null)
		{
			var configuration = new Configuration();
			configuration.Id = System.Guid.NewGuid().ToString();
			var suggestedNamePrefix = "Configuration";
			if (namePrefix != null)
				suggestedNamePrefix = namePrefix;
			// Matches "<prefix> <digits>", including "<prefix> " with no digits, because \d*
			// allows none.
			var regexMatch = string.Format(@"^{0}\s\d*$", Regex.Escape(suggestedNamePrefix));
			var configurations = configurationsViewModel.Configurations.Where(c => Regex.IsMatch(c.Name, regexMatch));
			int i = 1;
			if (configurations.Count() > 0)
				i = configurations.Select(c => { int n; return int.TryParse(c.Name.Replace(suggestedNamePrefix + " ", ""), out n) ? n : 0; }).Max() + 1;
			configuration.Name = String.Format("{0} {1}", suggestedNamePrefix, i);

			if (configurationSettings == null)
			{
				// Without supplied settings, the new configuration selects all levels and all
				// categories and creates selections for all categories.
				configurationSettings = ConfigurationSettings.CreateDefaultSettings();
				var categoryIds = modelData.Categories.Keys.ToList(); // all
				configurationSettings.CreateCategorySelections.AddRange(categoryIds);
				configurationSettings.SelectedLevels.AddRange(modelData.Levels.Select(li => li.LevelId));
				configurationSettings.SelectedCategories.AddRange(categoryIds);
			}
			var ev = new XElement(AssocConfiguration.StringForConfiguration,
				new XElement(AssocConfiguration.StringForName, configuration.Name),
				new XElement(AssocConfiguration.StringForId, configuration.Id),
				new XElement(AssocConfiguration.StringForSelected, bool.FalseString),
				configurationSettings.ToXml(),
				SynchronizationOptions.GetDefaultSynchronizationOptions()
			);
			// Assumes the root Configurations element exists in the working copy.
			tempConfigurations.Elements(AssocConfiguration.StringForConfigurations).FirstOrDefault().Add(ev);
			configuration.ConfigurationSettings = configurationSettings;
			return configuration;
		}

		void NewConfiguration()
		{
			var configuration = CreateNewConfiguration();

			configurationsViewModel.AddConfiguration(configuration);
			// The very first configuration in the list is marked active.
			if (configurationsViewModel.Configurations.Count == 1)
				configurationsViewModel.Configurations[0].Active = true;
			ValidateConfiguration(configuration);
		}

		void NewConfigurationFromView()
		{
			newFromViewWindow = WindowsUtils.CreateRennetorGuiWindow(this.Localization.LocalizeAndCapitalizeAll(newFromViewWindowTitle));
			newFromViewWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			var newFromViewVm = new SelectViewModel();
			newFromViewVm.Localize(this.Localization);
			// OK with no view selected does nothing and leaves the picker open;
			// CreateConfigurationFromView is what closes it.
			newFromViewVm.OnOk = () =>
			{
				if (newFromViewVm.SelectedView != null)
					CreateConfigurationFromView(newFromViewVm.SelectedView.UniqueId, newFromViewVm.SelectedView.Name);
			};
			newFromViewVm.OnCancel = CancelConfigurationFromView;
			newFromViewVm.AddViews(modelData.ThreeDimensionalViews, modelData.LevelViews);
			var newFromView = new SelectView(newFromViewVm);
			newFromViewWindow.Content = newFromView;
			newFromViewWindow.Owner = configurationsWindow;
			newFromViewWindow.ShowDialog();
		}

		void CreateConfigurationFromView(string viewId, string viewName)
		{
			// The picker closes before the provider call, so a failure leaves it closed and adds
			// nothing.
			newFromViewWindow.Close();
			IViewContents viewContent;
			try
			{
				viewContent = modelDataProvider.GetViewSettings(viewId);
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.LogException(ex);
				}
				return;
			}
			var configurationSettings = ConfigurationSettings.CreateDefaultSettings();
			configurationSettings.SelectedLevels.AddRange(viewContent.Levels);
			configurationSettings.SelectedRooms.AddRange(viewContent.Rooms);
			configurationSettings.SelectedElements.AddRange(viewContent.VisibleElements);
			configurationSettings.SelectedCategories.AddRange(viewContent.CategoryIdsVisible);
			configurationSettings.CreateCategorySelections.AddRange(viewContent.CategoryIdsVisible);
			// The name follows the "<view name> Configuration N" numbering, using the settings
			// taken from the view's levels, rooms, visible elements and categories.
			var configuration = CreateNewConfiguration(viewName + " Configuration", configurationSettings);

			configurationsViewModel.AddConfiguration(configuration);
			if (configurationsViewModel.Configurations.Count == 1)
				configurationsViewModel.Configurations[0].Active = true;
			ValidateConfiguration(configuration);
		}

		void CancelConfigurationFromView()
		{
			newFromViewWindow.Close();
		}

		void ConfigurationNameChanged(Configuration configuration)
		{
			//find equivalent child in tempConfigurations and set name
			var configurationNode = tempConfigurations.Descendants("Configuration")
				.Where(c => c.Descendants("Id").FirstOrDefault().Value == configuration.Id).FirstOrDefault();
			if (configurationNode != null)
			{
				var name = configurationNode.Elements(AssocConfiguration.StringForName).FirstOrDefault();
				if (name != null)
					name.Value = configuration.Name;
			}
		}

		void ConfigurationSetActive(Configuration activatedConfiguration)
		{
			//loop tempconfigurations for selected true with id
			foreach (var c in tempConfigurations.Descendants("Configuration"))
			{
				var idEl = c.Element("Id");
				if (idEl.Value == activatedConfiguration.Id)
				{
					c.Element("Selected").Value = true.ToString();
				}
				else
				{
					c.Element("Selected").Value = false.ToString();
				}
			}
		}

		int GetSelectedRoomsCount(Configuration configuration)
		{
			try
			{
				foreach (var c in tempConfigurations.Descendants("Configuration"))
				{
					var idEl = c.Element("Id");
					if (idEl.Value == configuration.Id)
					{
						// SelectedRooms holds space-separated ids, so "a b c" counts as 3.
						var roomsCount = c.Element("ConfigurationSettings").Descendants("SelectedRooms").FirstOrDefault().Value.Split(new string[] { " " },
										 StringSplitOptions.RemoveEmptyEntries).Count();
						return roomsCount;
					}
				}
			}
			catch (Exception ex)
			{
				if (logger != null)
				{
					logger.LogException(ex);
				}
			}
			return 0;
		}

		void DuplicateConfiguration(Configuration configuration)
		{
			// Settings are hydrated first so there is something to copy.
			UpdateConfigurationSettingsFromXml(configuration);
			var tempConfiguration = new Configuration();
			tempConfiguration.Id = System.Guid.NewGuid().ToString();
			var i = 1;
			var suggestedNamePrefix = configuration.Name + " Copy";
			// Copies are named "<name> Copy1", "<name> Copy2" and so on, with no space before the
			// number, using the first free number.
			while (configurationsViewModel.Configurations.Where(c => c.Name == suggestedNamePrefix + i).Count() > 0)
			{
				i++;
			}
			tempConfiguration.Name = suggestedNamePrefix + i;
			if (configuration.ConfigurationSettings != null)
				tempConfiguration.ConfigurationSettings = ConfigurationSettings.CopySettings(configuration.ConfigurationSettings, false);
			var ev = tempConfigurations.Descendants("Configuration")
				.Where(c => c.Descendants("Id").FirstOrDefault().Value == configuration.Id).FirstOrDefault();
			// The new node goes right after the source's node and reuses its
			// SynchronizationOptions. LINQ to XML clones that element because it already has a
			// parent.
			ev.AddAfterSelf(new XElement("Configuration",
				new XElement("Name", tempConfiguration.Name),
				new XElement("Id", tempConfiguration.Id),
				new XElement("Selected", false.ToString()),
				tempConfiguration.ConfigurationSettings.ToXml(),
				ev.Descendants("SynchronizationOptions").FirstOrDefault()
			));
			// The copy is inserted just after the source in the list, matching its place in the
			// XML.
			configurationsViewModel.AddConfiguration(tempConfiguration, configurationsViewModel.Configurations.IndexOf(configuration) + 1);
			ValidateConfiguration(tempConfiguration);
		}

		void ClearAllConfigurations()
		{
			configurationsViewModel.Configurations.Clear();
			// The Configurations root is kept and only its children are removed, so later
			// additions still find it.
			tempConfigurations.Element(AssocConfiguration.StringForConfigurations).RemoveNodes();
		}

		void DeleteConfiguration(Configuration configuration)
		{
			configurationsViewModel.Configurations.Remove(configuration);
			// Removes the XML node with the same Id, keeping the copy in step with the list.
			tempConfigurations.Descendants("Configuration")
				.Where(c => c.Descendants("Id").FirstOrDefault().Value == configuration.Id).FirstOrDefault().Remove();
		}

		void PreviewConfiguration(Configuration configuration)
		{
			UpdateConfigurationSettingsFromXml(configuration);
			PreviewConfigurationSettings(configuration.ConfigurationSettings, configurationsWindow);
		}

		void PreviewConfigurationSettings(ConfigurationSettings configurationSettings, Window owner)
		{
			var previewWindow = WindowsUtils.CreateRennetorGuiWindow("Preview");
			previewWindow.Width = 500;
			previewWindow.Height = 500;
			previewWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
			previewWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			previewWindow.Content = modelDataProvider.GetPreviewContent(configurationSettings);
			// Closing the preview tells the provider to delete the preview it built.
			previewWindow.Closed += previewWindow_Closed;
			previewWindow.Owner = owner;
			previewWindow.ShowDialog();
		}

		void previewWindow_Closed(object sender, EventArgs e)
		{
			modelDataProvider.DeletePreview();
		}

		void ApplyConfigurations()
		{
			// The only place the working copy reaches the provider. The SaveSettings choice is
			// also persisted to the application settings before the dialog closes with a true
			// result.
			modelDataProvider.SetConfigurationNodes(tempConfigurations);
			Properties.Settings.Default.SaveSynchronizationSettings = configurationsViewModel.SaveSettings;
			Properties.Settings.Default.Save();
			this.configurationsWindow.DialogResult = true;
			this.configurationsWindow.Close();
		}
		
		/// <summary>
		/// Loads settings from the XML node only when the configuration has none yet, so settings
		/// already in memory are not overwritten. A node without ConfigurationSettings yields the
		/// defaults.
		/// </summary>
		void UpdateConfigurationSettingsFromXml(Configuration configuration)
		{
			var configurationNode = tempConfigurations.Descendants("Configuration")
				.Where(c => c.Descendants("Id").FirstOrDefault().Value == configuration.Id).FirstOrDefault();
			if (configuration.ConfigurationSettings == null)
			{
				var tempSettings = ConfigurationSettings.CreateDefaultSettings() as ConfigurationSettings;
				var xmlSettings = configurationNode.Element("ConfigurationSettings");
				if (xmlSettings != null)
				{
					tempSettings.FromXml(xmlSettings);
				}
				configuration.ConfigurationSettings = tempSettings;
			}
		}

		public void EditConfiguration(Configuration configuration)
		{
			UpdateConfigurationSettingsFromXml(configuration);
			var ConfigurationSettingsString = this.Localization.Localize("Settings");
			configurationSettingsWindow = WindowsUtils.CreateRennetorGuiWindow(string.Format("{0}: {1}", ConfigurationSettingsString, configuration.Name));
			configurationSettingsViewModel = new ConfigurationSettingsViewModel();
			configurationSettingsViewModel.Localize(this.Localization);
			configurationSettingsViewModel.LoadData(modelData, configuration);
			configurationSettingsViewModel.OnOk = () => ApplyConfigurationSettings(configuration);
			configurationSettingsViewModel.OnCancel = CancelConfigurationSettings;
			configurationSettingsViewModel.OnHelp = OnHelp;
			// A preview from inside the editor uses the editor's unapplied settings, not the
			// configuration's stored ones.
			configurationSettingsViewModel.OnPreviewConfiguration = c =>
				PreviewConfigurationSettings(configurationSettingsViewModel.GetSettings(), configurationSettingsWindow);
			var configurationSettingsView = new ConfigurationSettingsView(configurationSettingsViewModel);
			configurationSettingsWindow.Content = configurationSettingsView;
			configurationSettingsViewModel.CancelEditAction = configurationSettingsView.CancelEdit;
			configurationSettingsWindow.Owner = configurationsWindow;
			configurationSettingsWindow.ShowDialog();
		}

		/// <summary>
		/// After the view model applies its changes, the configuration's settings are serialized
		/// into the XML node. An existing ConfigurationSettings element keeps its place and has its
		/// children replaced; a missing one is appended. Validation comes last because it reads the
		/// room count from that XML.
		/// </summary>
		void ApplyConfigurationSettings(Configuration configuration)
		{
			configurationSettingsViewModel.ApplyChanges();
			var configurationNode = tempConfigurations.Descendants("Configuration")
				.Where(c => c.Descendants("Id").FirstOrDefault().Value == configuration.Id).FirstOrDefault();
			var configurationSettingsNode = configurationNode.Element("ConfigurationSettings");
			if (configurationSettingsNode != null)
			{
				var ev = configuration.ConfigurationSettings.ToXml();
				configurationSettingsNode.ReplaceNodes(ev.Nodes());
			}
			else
			{
				var ev = configuration.ConfigurationSettings.ToXml();
				configurationNode.Add(ev);
			}
			configurationSettingsWindow.Close();
			configurationSettingsViewModel = null;
			ValidateConfiguration(configuration);
		}

		void CancelConfigurationSettings()
		{
			// Changes are discarded and the view model reference cleared, so the next edit starts
			// from a new view model.
			configurationSettingsViewModel.DiscardChanges();
			configurationSettingsWindow.Close();
			configurationSettingsViewModel = null;
		}

		void OnHelp()
		{
            HelpContents.OpenHelpDesk();
		}

		public ILocalization Localization
		{
			get;
			private set;
		}
	}
}
