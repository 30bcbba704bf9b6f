/*
 * View-model of the configurations list: the configurations with the one marked active, the
 * commands that create, edit, duplicate, delete and clear them (each forwarding to a callback the
 * dialog's owner sets), whether the settings are saved in the project, and the progress shown while
 * the model data loads. Setting a configuration active clears the flag on the others and reports it
 * through OnConfigurationSetActive.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace RENNETOR.LiveLink.Revit.WPF.ViewModels
{
    /// <summary>
    /// canExecute, GetCanExecute, RaiseCanExecuteChanged and the Cancel, OK and Help button texts
    /// are not declared here, so they come from ViewModelBase. The PropertyChanged event below
    /// belongs to this class.
    /// </summary>
    public class ConfigurationsViewModel : ViewModelBase, IProgressPresenter, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so the Configuration name setter can reach it without a reference to the list.
        /// </summary>
        public static Action<Configuration> OnConfigurationNameChangedAction { get; set; }

        public static Func<Configuration, int> GetSelectedRoomsCount { get; set; }

        /// <summary>
        /// These callbacks are null until the owner sets them. Commands invoke them with ?., so an
        /// unset callback makes its button do nothing.
        /// </summary>
        public Action OnNewConfiguration { get; set; }
        public Action OnNewConfigurationFromView { get; set; }
        public Action OnClearAllCommand { get; set; }
        public Action<Configuration> OnEditConfiguration { get; set; }
        public Action<Configuration> OnDuplicateConfiguration { get; set; }
        public Action<Configuration> OnDeleteConfiguration { get; set; }
        public Action<Configuration> OnConfigurationSetActive { get; set; }

        /// <summary>
        /// Readonly: the collection instance never changes, so only its item changes reach the
        /// view. Configurations should be added through AddConfiguration so they get the
        /// active-flag hook.
        /// </summary>
        readonly ObservableCollection<Configuration> configurations = new ObservableCollection<Configuration>();
        Configuration selectedConfiguration;
        bool saveSettings;
        double progressValue;
        string progressMessage = string.Empty;
        Visibility progressVisibility = Visibility.Hidden;

        /// <summary>
        /// English defaults, shown until Localize replaces them.
        /// </summary>
        string newText = "New";
        string newFromViewText = "New from view";
        string editText = "Edit";
        string duplicateText = "Duplicate";
        string deleteText = "Delete";
        string clearAllText = "Clear all";
        string activeText = "Active";
        string nameText = "Name";
        string saveSettingsText = "Save settings in project";

        /// <summary>
        /// These stay null until the view first reads the matching command property, which is why
        /// the CanExecute setter skips nulls.
        /// </summary>
        ICommand newConfigurationCommand;
        ICommand newConfigurationFromViewCommand;
        ICommand editConfigurationCommand;
        ICommand duplicateConfigurationCommand;
        ICommand deleteConfigurationCommand;
        ICommand clearAllCommand;

        public void Localize(ILocalization localization)
        {
            // The button texts use their current text as the key, while the fields below use fixed
            // keys. None of these changes is notified, so Localize has to run before the view
            // binds these texts.
            CancelButtonText = localization.Localize(CancelButtonText);
            OkButtonText = localization.Localize(OkButtonText);
            HelpButtonText = localization.Localize(HelpButtonText);

            newText = localization.Localize("New");
            newFromViewText = localization.Localize("New_from_view");
            editText = localization.Localize("Edit");
            duplicateText = localization.Localize("Duplicate");
            deleteText = localization.Localize("Delete");
            clearAllText = localization.Localize("Clear_all");
            activeText = localization.Localize("Active");
            nameText = localization.Localize("Name");
            saveSettingsText = localization.Localize("Save_settings_in_project");
        }

        public string NewText { get { return newText; } }
        public string NewFromViewText { get { return newFromViewText; } }
        public string EditText { get { return editText; } }
        public string DuplicateText { get { return duplicateText; } }
        public string DeleteText { get { return deleteText; } }
        public string ClearAllText { get { return clearAllText; } }
        public string ActiveText { get { return activeText; } }
        public string NameText { get { return nameText; } }
        public string SaveSettingsText { get { return saveSettingsText; } }

        public ObservableCollection<Configuration> Configurations
        {
            get { return configurations; }
        }

        public Configuration SelectedConfiguration
        {
            get { return selectedConfiguration; }
            set
            {
                selectedConfiguration = value;
                NotifyPropertyChanged("SelectedConfiguration");
            }
        }

        public bool SaveSettings
        {
            get { return saveSettings; }
            set
            {
                saveSettings = value;
                NotifyPropertyChanged("SaveSettings");
            }
        }

        /// <summary>
        /// False while the model data loads; the commands are re-queried on every change.
        /// </summary>
        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                // Every field is only ever assigned a CommandHandler, so the cast holds. Fields
                // still null pass through the loop as null.
                foreach (CommandHandler command in new[] { newConfigurationCommand, newConfigurationFromViewCommand, editConfigurationCommand,
                    duplicateConfigurationCommand, deleteConfigurationCommand, clearAllCommand })
                {
                    if (command != null)
                    {
                        // Commands that already exist re-query GetCanExecute. A command created
                        // later takes the current canExecute when it is constructed.
                        command.RaiseCanExecuteChanged();
                    }
                }
                // After this class's commands, the base class's RaiseCanExecuteChanged is called
                // for whatever ViewModelBase holds.
                RaiseCanExecuteChanged();
                NotifyPropertyChanged("CanExecute");
            }
        }

        public void AddConfiguration(string name, string id, bool selected)
        {
            // Active is set in the object initializer, before the overload below attaches
            // ConfigurationIsSetActive. Other configurations' flags are therefore not cleared
            // here.
            AddConfiguration(new Configuration { Name = name, Id = id, Active = selected });
        }

        public void AddConfiguration(Configuration configuration, int index = -1)
        {
            // The hook is attached to each added configuration, so that any of them can later
            // clear the others.
            configuration.ConfigurationIsSetActiveAction = ConfigurationIsSetActive;
            // With 3 items, an index of 0 to 3 inserts at that position (3 is the end). An index
            // of -1 or 5 appends.
            if (index < 0 || index > configurations.Count)
            {
                configurations.Add(configuration);
            }
            else
            {
                configurations.Insert(index, configuration);
            }
        }

        void ConfigurationIsSetActive(Configuration activeConfiguration)
        {
            foreach (var configuration in configurations)
            {
                // Configurations are compared by reference, and only the others that are currently
                // active are set to false.
                if (configuration != activeConfiguration && configuration.Active)
                {
                    configuration.Active = false;
                }
            }
            // The owner is told only after the others are cleared, so it sees a single active
            // configuration.
            if (OnConfigurationSetActive != null)
            {
                OnConfigurationSetActive(activeConfiguration);
            }
        }

        public ICommand NewConfigurationCommand
        {
            // canExecute is the initial state. GetCanExecute answers each later query after
            // RaiseCanExecuteChanged.
            get { return newConfigurationCommand ?? (newConfigurationCommand = new CommandHandler(() => OnNewConfiguration?.Invoke(), canExecute, GetCanExecute)); }
        }

        public ICommand NewConfigurationFromViewCommand
        {
            get { return newConfigurationFromViewCommand ?? (newConfigurationFromViewCommand = new CommandHandler(() => OnNewConfigurationFromView?.Invoke(), canExecute, GetCanExecute)); }
        }

        public ICommand ClearAllCommand
        {
            get { return clearAllCommand ?? (clearAllCommand = new CommandHandler(() => OnClearAllCommand?.Invoke(), canExecute, GetCanExecute)); }
        }

        /// <summary>
        /// The parameter is the configuration to act on; any other value is ignored.
        /// </summary>
        public ICommand EditConfigurationCommand
        {
            get { return editConfigurationCommand ?? (editConfigurationCommand = ConfigurationCommand(c => OnEditConfiguration?.Invoke(c))); }
        }

        public ICommand DuplicateConfigurationCommand
        {
            get { return duplicateConfigurationCommand ?? (duplicateConfigurationCommand = ConfigurationCommand(c => OnDuplicateConfiguration?.Invoke(c))); }
        }

        public ICommand DeleteConfigurationCommand
        {
            get { return deleteConfigurationCommand ?? (deleteConfigurationCommand = ConfigurationCommand(c => OnDeleteConfiguration?.Invoke(c))); }
        }

        /// <summary>
        /// Shared by edit, duplicate and delete. The command parameter carries the row's
        /// configuration.
        /// </summary>
        CommandHandler ConfigurationCommand(Action<Configuration> action)
        {
            return new CommandHandler(parameter =>
            {
                // A null parameter, or one that is not a Configuration, does nothing. This
                // happens, for example, when the CommandParameter binding has no item.
                var configuration = parameter as Configuration;
                if (configuration != null)
                {
                    action(configuration);
                }
            }, canExecute, GetCanExecute);
        }

        #region IProgressPresenter
        /// <summary>
        /// Progress changes call OnProgressChange, which lets the owner pump the dispatcher so the
        /// bar redraws while the load runs on the UI thread.
        /// </summary>
        public double ProgressValue
        {
            get { return progressValue; }
            set
            {
                progressValue = value;
                NotifyPropertyChanged("ProgressValue");
                // Both value and message changes call OnProgressChange. ProgressVisibility does
                // not.
                OnProgressChange?.Invoke();
            }
        }

        public string ProgressMessage
        {
            get { return progressMessage; }
            set
            {
                progressMessage = value;
                NotifyPropertyChanged("ProgressMessage");
                OnProgressChange?.Invoke();
            }
        }

        public Visibility ProgressVisibility
        {
            get { return progressVisibility; }
            set
            {
                progressVisibility = value;
                NotifyPropertyChanged("ProgressVisibility");
            }
        }

        /// <summary>
        /// Left null, progress changes only notify the bindings, and nothing is pumped.
        /// </summary>
        public Action OnProgressChange { get; set; }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
