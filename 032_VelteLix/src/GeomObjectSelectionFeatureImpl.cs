/*
 * Exposes a model/object ID pair through GeomObjectSelectionFeature, reusing
 * GeomObjectSelectionImpl's behaviour.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class GeomObjectSelectionFeatureImpl:GeomObjectSelectionImpl,GeomObjectSelectionFeature
    {
	
		/// <summary>
		/// Both IDs go unchanged to the base; internal, so only this assembly constructs these.
		/// </summary>
		internal GeomObjectSelectionFeatureImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
    }
}
