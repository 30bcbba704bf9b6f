/*
 * Reaches the diagram's feature list, single features, view and create through named engine calls.
 * Each reply is cast to the declared interface type.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class DiagramImpl:PropFeatureImpl,Diagram
    {
	
		internal DiagramImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public DiagramFeatureList feature()
		{
			return (DiagramFeatureList) APIEngine.RunMethod(this,"feature",new System.Object[]{});
			}
		public DiagramFeature feature(System.String tag)
		{
			return (DiagramFeature) APIEngine.RunMethod(this,"feature",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag});
			}
		/// <summary>
		/// view takes no arguments, so it sends an empty array. A reply that is not a View throws
		/// InvalidCastException.
		/// </summary>
		public View view()
		{
			return (View) APIEngine.RunMethod(this,"view",new System.Object[]{});
			}
		public DiagramFeature create(System.String tag,System.String oper)
		{
			return (DiagramFeature) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,oper});
		}
    }
}
