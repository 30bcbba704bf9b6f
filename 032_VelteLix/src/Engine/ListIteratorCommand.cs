/*
 * Builds an engine method command that carries a model list's identifiers, its original size and
 * an item index, and reports itself as an API command.
 */
using Rennetor.Command;

namespace VelteLix.Engine
{
	class ListIteratorCommand<T> : BridgeCommand
	{
		
		internal ListIteratorCommand(ModelEntityListImpl<T> list, int origSize, int item)
            : base(BridgeCommand.CommandType.LISTITERATORCSHARP)
		{
			AddParameter("ModelID", list.ModelID);
			AddParameter("ObjectID", list.ObjectID);
			AddParameter("OrigSize", origSize);
			AddParameter("Item", item);
		}
		
		public override bool IsAPICommand()
		{
			return true;
		}
	}
}
