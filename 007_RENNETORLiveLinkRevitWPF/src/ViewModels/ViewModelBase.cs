/*
 * Base for dialog view-models that supplies button captions and lazily created OK, Cancel, Help
 * and Preview commands, each forwarding to an optional callback. All four commands read their
 * availability from GetCanExecute, so a subclass changes the protected canExecute flag and then
 * calls RaiseCanExecuteChanged to make bound buttons re-query it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;

namespace RENNETOR.LiveLink.Revit.WPF.ViewModels
{
    public class ViewModelBase
    {
        private ICommand okButtonCommand;
        private ICommand cancelButtonCommand;
        private ICommand helpButtonCommand;
        private ICommand previewCommand;


        /// <summary>
        /// Caption properties raise no change notification, so values set after binding do not
        /// reach the view.
        /// </summary>
        public string OkButtonText
        {
            get
            {
                return okButtonText;
            }
            set
            {
                okButtonText = value;
            }
        }


        public string CancelButtonText
        {
            get
            {
                return cancelButtonText;
            }
            set
            {
                cancelButtonText = value;
            }
        }

        public string HelpButtonText
        {
            get
            {
                return helpButtonText;
            }
            set
            {
                helpButtonText = value;
            }
        }

        public Action OnOk { get; set; }

        public Action OnCancel { get; set; }

        public Action OnHelp { get; set; }

        public Action<Configuration> OnPreviewConfiguration { get; set; }

        /// <summary>
        /// Shared by all four commands; a change reaches the buttons only after
        /// RaiseCanExecuteChanged.
        /// </summary>
        protected bool canExecute = true;

        private string helpButtonText = "Help";
        private string cancelButtonText = "Cancel";
        private string okButtonText = "OK";


        public bool GetCanExecute() { return this.canExecute; }


        /// <summary>
        /// Commands not yet created are null and skipped. Each item is cast to CommandHandler, so a
        /// command assigned through a setter must be a CommandHandler or null, or the loop throws
        /// InvalidCastException.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            var commands = new List<ICommand>
            {
                this.okButtonCommand,
                this.cancelButtonCommand,
                this.helpButtonCommand,
                this.previewCommand
            };

            foreach (CommandHandler command in commands)
            {
                if (command != null)
                {
                    command.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand OkButtonCommand
        {
            get
            {
                // Created on first read and reused afterwards; the GetCanExecute predicate takes
                // precedence over the flag value passed alongside it, so later flag changes are
                // honored.
                return this.okButtonCommand ?? (this.okButtonCommand = new CommandHandler(() =>
                {
                    // A missing OnOk callback makes the click do nothing.
                    if (this.OnOk != null) { this.OnOk(); }                    
                }, this.canExecute, this.GetCanExecute));
            }
            set
            {
                this.okButtonCommand = value;
            }
        }

        public ICommand CancelButtonCommand
        {
            get
            {
                return this.cancelButtonCommand ?? (this.cancelButtonCommand = new CommandHandler(() =>
                {
                    if (this.OnCancel != null) { this.OnCancel(); }                            
                }, this.canExecute, this.GetCanExecute));
            }
            set
            {
                this.cancelButtonCommand = value;
            }
        }

        public ICommand HelpButtonCommand
        {
            get
            {
                return this.helpButtonCommand ?? (this.helpButtonCommand = new CommandHandler(() =>
                {
                    if (this.OnHelp != null) { this.OnHelp(); }
                }, this.canExecute, this.GetCanExecute));
            }
            set
            {
                this.helpButtonCommand = value;
            }
        }

        public ICommand PreviewCommand
        {
            get
            {
                // The parameter is expected to be the Configuration to preview; any other value,
                // including null, is ignored.
                return this.previewCommand ?? (this.previewCommand = new CommandHandler((parameter) =>
                {
                    var config = parameter as Configuration;
                    if (config != null && this.OnPreviewConfiguration != null)
                    { this.OnPreviewConfiguration(config); }
                }, this.canExecute, this.GetCanExecute));
            }
            set
            {
                this.previewCommand = value;
            }
        }
    }
}
