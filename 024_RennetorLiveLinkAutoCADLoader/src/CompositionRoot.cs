/*
 * Holds the parts MEF supplies when a container composes this object: every exported bridge
 * implementation goes into _Bridges, and each single Import needs exactly one matching export.
 */
namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using Rennetor.LiveLink.AutoCAD.Interfaces;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;

	public class CompositionRoot
	{
		[ImportMany]
		public IEnumerable<AbstractRennetorBridgeOperations> _Bridges { get; set; }
		[Import]
		public IDwgOperations _DwgOperations {get;set;}
		[Import]
		public ITransactionManager _TransactionManager { get; set; }
		[Import]
		public IStateManager _StateManager { get; set; }
		[Import]
		public IResource _ErrorResources { get; set; }
	}
}
