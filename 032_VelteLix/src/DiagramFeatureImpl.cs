/*
 * Adds no members beyond the internal constructor. Its behaviour comes from PropFeatureImpl.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class DiagramFeatureImpl:PropFeatureImpl,DiagramFeature
    {
	
		internal DiagramFeatureImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
    }
}
