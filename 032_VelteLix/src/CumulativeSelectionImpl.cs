/*
 * Adds no members. Every call is inherited from GeomObjectSelectionFeatureImpl and its bases.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class CumulativeSelectionImpl:GeomObjectSelectionFeatureImpl,CumulativeSelection
    {
	
		internal CumulativeSelectionImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
    }
}
