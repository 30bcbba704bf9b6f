/*
 * Adds no members. All calls come from ExprImpl and its bases.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ElementSetImpl:ExprImpl,ElementSet
    {
	
		internal ElementSetImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
    }
}
