/*
 * Has two create overloads under the one engine method name "create". One sends tag and type, the
 * other sends type alone, so the engine sees either one or two STRING pairs.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ElemFeatureListImpl:ModelEntityListImpl<ElemFeature>,ElemFeatureList
    {
	
		internal ElemFeatureListImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public ElemFeature create(System.String tag,System.String type)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,type});
			}
		public ElemFeature create(System.String type)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,type});
		}
    }
}
