/*
 * ICommand wrapper that runs either a parameterless or a parameter-taking delegate, and takes its
 * availability from an optional predicate or else a fixed flag.
 */
using System;
using System.Windows.Threading;
using System.Windows.Input;

namespace RENNETOR.LiveLink.Revit.WPF.ViewModels
{
    public class CommandHandler : ICommand
    {
        private Action action;
        private bool canExecute;
        private readonly Func<bool> canExecuteFunc;

        public CommandHandler(Action action, bool canExecute, Func<bool> canExecuteFunc = null)
        {
            this.canExecuteFunc = canExecuteFunc;
            this.canExecute = canExecute;
            this.action = action;
        }

        private Action<object> parameterAction;

        public CommandHandler(Action<object> action, bool canExecute, Func<bool> canExecuteFunc = null)
        {
            this.canExecute = canExecute;
            this.parameterAction = action;
            this.canExecuteFunc = canExecuteFunc;
        }

        /// <summary>
        /// When a predicate is given it wins over the flag, so availability can change later; the
        /// fixed flag itself never changes after construction because nothing reassigns it.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (this.canExecuteFunc != null)
            {
                return this.canExecuteFunc();
            }
            else
            {
                return this.canExecute;
            }
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Only the parameter-taking constructor sets parameterAction, so a command built with the
        /// plain Action ignores the parameter.
        /// </summary>
        public void Execute(object parameter)
        {
            if (this.parameterAction != null)
            {
                this.parameterAction(parameter);
            }
            else
            {
                this.action();
            }
        }

        /// <summary>
        /// Raises CanExecuteChanged through the dispatcher of the calling thread, so bound controls
        /// query CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if(this.CanExecuteChanged != null)
            {
                Dispatcher.CurrentDispatcher.Invoke(() => this.CanExecuteChanged(this, EventArgs.Empty));
            }
        }
    }
}
