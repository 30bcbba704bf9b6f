/*
 * MEF contract for a listener that holds a commands object and a transaction manager, and raises
 * NewCommandInstance.
 */
using System;
using System.ComponentModel.Composition;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    [InheritedExport(typeof(ICommandListener))]
    public interface ICommandListener
    {
        IAutoCadCommands Commands { get; set; }
        event EventHandler NewCommandInstance;
        ITransactionManager TransactionManager { get; set; }
    }
}
