/*
 * MEF contract for a commands object that holds a transaction manager.
 */
using System.ComponentModel.Composition;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    [InheritedExport(typeof(IAutoCadCommands))]
    public interface IAutoCadCommands
    {
        ITransactionManager _TransactionManager { get; set; }
    }
}
