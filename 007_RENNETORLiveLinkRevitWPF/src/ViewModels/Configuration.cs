/*
 * View-model for one named configuration that a grid can edit in place, reporting validation
 * errors through INotifyDataErrorInfo. The Name setter validates through CheckIfNameIsValid, which
 * adds or removes the empty-name message in a per-property error dictionary and raises
 * ErrorsChanged. An empty name is rejected and the old one kept. BeginEdit and EndEdit bracket a
 * row edit and compare the Name errors before and after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace RENNETOR.LiveLink.Revit.WPF.ViewModels
{
    public class Configuration : INotifyPropertyChanged, IEditableObject, INotifyDataErrorInfo
    {
        private string id;
        private bool active;
        private string name;
        private bool isEmpty;
        /// <summary>
        /// Configuration constructor.
        /// </summary>
        public Configuration() { }
        /// <summary>
        /// Gets or sets the action that is called when a configuration is set active.
        /// </summary>
        public Action<Configuration> ConfigurationIsSetActiveAction { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="RENNETOR.LiveLink.Revit.Interfaces.ConfigurationSettings"/> of the configuration.
        /// </summary>
        public ConfigurationSettings ConfigurationSettings { get; set; }
        /// <summary>
        /// Gets or sets the name of configuration.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Compared before any change so the rename callback runs only when the stored name
                // really changes; a rejected or repeated name skips it.
                var namesAreEqual = name == value;
                if (!CheckIfNameIsValid(value))
                {
                    // The rejected value is dropped but PropertyChanged still fires, so the bound
                    // field re-reads the kept old name while the error stays listed. For example,
                    // clearing "Main" leaves Name as "Main" with the empty-name error set.
                    NotifyPropertyChanged("Name");
                    return;
                }

                name = value;
                NotifyPropertyChanged("Name");
                if (!namesAreEqual && ConfigurationsViewModel.OnConfigurationNameChangedAction != null)
                {
                    ConfigurationsViewModel.OnConfigurationNameChangedAction.Invoke(this);
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating if the configuration is active.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                // Runs the callback on every assignment of true, even if the configuration is
                // already active, and before PropertyChanged; setting false raises only the
                // notification.
                if (active == true && ConfigurationIsSetActiveAction != null)
                {
                    ConfigurationIsSetActiveAction.Invoke(this);
                }
                NotifyPropertyChanged("Active");
            }
        }
        /// <summary>
        /// Gets or sets the configuration Id.
        /// </summary>
        public string Id
        {
            get { return id; }
            // Id raises no PropertyChanged, so bound views do not see later changes.
            set { id = value; }
        }

        public bool IsEmpty
        {
            get { return isEmpty; }
            set
            {
                isEmpty = value;
                NotifyPropertyChanged("IsEmpty");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string info = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public void BeginEdit()
        {
            // Remembers whether Name already had errors when the edit started, which EndEdit uses
            // to decide whether to keep them.
            this.hasNameErrorBeforeEditing = false;
            try
            {
                var errors = GetErrors("Name");
                if (errors != null)
                {
                    this.hasNameErrorBeforeEditing = errors.Cast<string>().Any();
                }
            }
            catch (Exception){}
        }

        public void CancelEdit()
        {
        }

        public void EndEdit()
        {
            var hasNameErrorAfterEditing = false;
            try
            {
                var errors = GetErrors("Name");
                if (errors != null)
                {
                    hasNameErrorAfterEditing = GetErrors("Name").Cast<string>().Any();
                }
            }
            catch (Exception){}

            // An error that appeared during this edit is left in place so the grid keeps showing
            // it. Otherwise the stored name is checked again, which clears a stale empty-name
            // error because the setter never stores an empty name.
            if (this.hasNameErrorBeforeEditing == false && hasNameErrorAfterEditing == true)
            {
                return;
            }

            CheckIfNameIsValid(this.Name);
        }

        private bool hasNameErrorBeforeEditing = false;

        /// <summary>
        /// Static and settable, so changing the text applies to all configurations; AddError and
        /// RemoveError match errors by this exact text.
        /// </summary>
        public static string NameEmptyErrorText { get; set; } = "Empty names are not allowed.";

        public static string ActiveConfigurationEmptyText { get; set; } = "The active configuration contains no rooms.";

        private string warningText = String.Empty;

        public string WarningText
        {
            get { return warningText; }
            set
            {
                warningText = value;
                NotifyPropertyChanged("WarningText");
            }
        }



        /// <summary>
        /// Returns true for any non-empty string, and adds or removes the single empty-name message
        /// for Name to match.
        /// </summary>
        public bool CheckIfNameIsValid(string value)
        {
            var propertyName = "Name";
            if (value.Length == 0)
            {
                AddError(propertyName, NameEmptyErrorText);
                return false;
            }
            else
            {
                RemoveError(propertyName, NameEmptyErrorText);
                return true;
            }
        }


        /// <summary>
        /// Maps a property name to its messages; a key exists only while its list is non-empty,
        /// which is what HasErrors counts.
        /// </summary>
        Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();


        /// <summary>
        /// Duplicate messages are ignored and raise no ErrorsChanged; a new message creates or
        /// extends that property's list.
        /// </summary>
        public void AddError(string propertyName, string error)
        {
            if (!errors.ContainsKey(propertyName))
            {
                var errorList = new List<string> { error };
                errors.Add(propertyName, errorList);
            }
            else
            {
                if (errors[propertyName].Contains(error))
                {
                    return;
                }
                errors[propertyName].Add(error);
            }
            RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// ErrorsChanged fires even when nothing was removed.
        /// </summary>
        public void RemoveError(string proptertyName, string error)
        {
            if (errors.ContainsKey(proptertyName) && errors[proptertyName].Contains(error))
            {
                errors[proptertyName].Remove(error);
                if (errors[proptertyName].Count == 0)
                {
                    errors.Remove(proptertyName);
                }
            }

            RaiseErrorsChanged(proptertyName);
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public void RaiseErrorsChanged(string propertyName)
        {
            if(ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Null or empty property names return null rather than object-level errors; otherwise the
        /// stored list itself is returned, not a copy.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (String.IsNullOrEmpty(propertyName) || !errors.ContainsKey(propertyName))
            {
                return null;
            }

            return errors[propertyName];
        }

        public bool HasErrors
        {
            get { return this.errors.Count > 0; }
        }
    }
}
