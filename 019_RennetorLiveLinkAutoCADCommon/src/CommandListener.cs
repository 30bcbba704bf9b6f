/*
 * Keeps the single shared holder for the current AutoCAD command object and transaction manager,
 * exported as a MEF part with version metadata. The one instance is built by the static
 * constructor and reached through Instance. Replacing Commands raises NewCommandInstance so
 * subscribers can pick up the new object.
 */
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System.ComponentModel.Composition;
using System;

namespace Rennetor.LiveLink.AutoCAD.Common
{
    [PartMetadata("RennetorVersion", "5.0")]
    public class CommandListener : ICommandListener
    {
        private static readonly CommandListener _Instance;

        static CommandListener()
        {
            _Instance = new CommandListener();
        }

        private readonly IOperationsLog _OperationsLog = OperationsLog.Instance;
        private IAutoCadCommands _Commands;

        private EventHandler _NewCommandInstance;

        private CommandListener()
        {

        }

        public static CommandListener Instance
        {
            get
            {
                return  _Instance;
            }
        }

        public IAutoCadCommands Commands
        {
            get
            {
                return _Commands;
            }
            // Every assignment logs and raises the event, even when the same object or null is
            // assigned; handlers run synchronously before the setter returns.
            set
            {
                this._OperationsLog.AddToLog("setting new command instance");
                _Commands = value;
                if (_NewCommandInstance != null)
                {
                    this._OperationsLog.AddToLog("new command instance event fired");
                    _NewCommandInstance(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler NewCommandInstance
        {
            add
            {
                _NewCommandInstance += value;
            }
            remove
            {
                _NewCommandInstance -= value;
            }
        }

        public ITransactionManager TransactionManager { get; set; }
    }
}
