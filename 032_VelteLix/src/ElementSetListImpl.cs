/*
 * Adds no members. Its list behaviour comes from GenericModelEntityListImpl, typed to ElementSet.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ElementSetListImpl:GenericModelEntityListImpl<ElementSet>,ElementSetList
    {
	
		internal ElementSetListImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
    }
}
