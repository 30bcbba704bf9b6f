/*
 * Adds src and geomdim lookups to the calls inherited from ElemFeatureImpl.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ElementImpl:ElemFeatureImpl,Element
    {
	
		internal ElementImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public ElemFeatureList src()
		{
			return (ElemFeatureList) APIEngine.RunMethod(this,"src",new System.Object[]{});
			}
		/// <summary>
		/// Each lookup pairs an overload that returns the list and takes no arguments with an
		/// overload that returns one item and sends prefix as a single STRING pair.
		/// </summary>
		public ElemFeature src(System.String prefix)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"src",new System.Object[]{PrimitiveDataTypeSerializer.STRING,prefix});
			}
		public ElemFeatureList geomdim()
		{
			return (ElemFeatureList) APIEngine.RunMethod(this,"geomdim",new System.Object[]{});
			}
		public ElemFeature geomdim(System.String prefix)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"geomdim",new System.Object[]{PrimitiveDataTypeSerializer.STRING,prefix});
		}
    }
}
