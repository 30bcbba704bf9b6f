/*
 * Lists Element objects. Its create call sends tag and type as STRING pairs and casts the engine's
 * reply to Element.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ElemListImpl:ModelEntityListImpl<Element>,ElemList
    {
	
		internal ElemListImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public Element create(System.String tag,System.String type)
		{
			return (Element) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,type});
		}
    }
}
