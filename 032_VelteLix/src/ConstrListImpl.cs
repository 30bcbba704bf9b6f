/*
 * Creates Constr entries through two create overloads that both call the engine method "create"
 * and cast its reply to Constr. The engine can tell them apart only by the second type marker: INT
 * or STRINGARRAY.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ConstrListImpl:ModelEntityListImpl<Constr>,ConstrList
    {
	
		internal ConstrListImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public Constr create(System.String tag,System.Int32 nglobal)
		{
			return (Constr) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.INT,nglobal});
			}
		public Constr create(System.String tag,System.String[] shtags)
		{
			return (Constr) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRINGARRAY,shtags});
			}
    }
}
