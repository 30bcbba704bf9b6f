/*
 * Holds a single create call that sends tag and oper as two STRING pairs and casts the engine's
 * reply to DiagramFeature.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class DiagramFeatureListImpl:PropFeatureListImpl,DiagramFeatureList
    {
	
		internal DiagramFeatureListImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public DiagramFeature create(System.String tag,System.String oper)
		{
			return (DiagramFeature) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,oper});
		}
    }
}
