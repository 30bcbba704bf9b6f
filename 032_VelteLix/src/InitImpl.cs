/*
 * Provides an init entity that exposes its selection through APIEngine.RunMethod, plus a list type
 * whose constructor only hands both IDs to GenericModelEntityListImpl.
 */
using VelteLix.Engine;

namespace VelteLix
{
	public class InitImpl : ExpressionEntityImpl, Init
	{
		internal InitImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		/* Interface: ExpressionEntity */
		public XDLocalSelection selection()
		{
			// A null result passes the reference cast as null; a non-null result of any other type
			// throws.
			return (XDLocalSelection) APIEngine.RunMethod(this,"selection");
		}
	}

	public class InitListImpl : GenericModelEntityListImpl<Init>, InitList
	{
		internal InitListImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}
	}
}
