/*
 * Creates coordinate systems from three strings and reorders them in the list, both through named
 * engine calls.
 */
using System;

using VelteLix.Engine;

using VelteLix.PhysicsPkg;


namespace VelteLix
{
    public class CoordsysListImpl:PropFeatureListImpl,CoordsysList
    {
	
		internal CoordsysListImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public Coordsys create(System.String tag,System.String geom,System.String type)
		{
			return (Coordsys) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,geom,PrimitiveDataTypeSerializer.STRING,type});
			}
		/// <summary>
		/// Sends the tag and the new position as a STRING pair and an INT pair, and discards any
		/// reply the engine returns.
		/// </summary>
		public void move(System.String tag,System.Int32 newPosition)
		{
			APIEngine.RunMethod(this,"move",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.INT,newPosition});
		}
    }
}
