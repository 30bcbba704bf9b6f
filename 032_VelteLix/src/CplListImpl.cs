/*
 * Creates and moves entries in the list. Each call forwards its strings or its integer to the
 * engine as marker/value pairs.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class CplListImpl:PropFeatureListImpl,CplList
    {
	
		internal CplListImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public Cpl create(System.String tag,System.String type)
		{
			return (Cpl) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,type});
			}
		/// <summary>
		/// Differs from the two-string create only by a third STRING pair for geom. The pairs are
		/// sent in the order tag, type, geom, so swapping arguments here changes what the engine
		/// receives.
		/// </summary>
		public Cpl create(System.String tag,System.String type,System.String geom)
		{
			return (Cpl) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,type,PrimitiveDataTypeSerializer.STRING,geom});
			}
		public void move(System.String tag,System.Int32 newPosition)
		{
			APIEngine.RunMethod(this,"move",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.INT,newPosition});
		}
    }
}
