/*
 * Forwards coordinate-system queries to APIEngine.RunMethod. Each argument travels as a type
 * marker followed by its value, and a call with no arguments sends an empty array.
 */
using System;

using VelteLix.Engine;
using VelteLix.PhysicsPkg; 


namespace VelteLix
{
    public class CoordsysImpl:PropFeatureImpl,Coordsys
    {
	
		internal CoordsysImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public System.String[] coord()
		{
			return (System.String[]) APIEngine.RunMethod(this,"coord",new System.Object[]{});
			}
		/// <summary>
		/// The reply is unboxed to Boolean, so a null reply throws NullReferenceException instead
		/// of reading as false.
		/// </summary>
		public System.Boolean isOrthonormal()
		{
			return (System.Boolean) APIEngine.RunMethod(this,"isOrthonormal",new System.Object[]{});
			}
		public System.Boolean isLinear()
		{
			return (System.Boolean) APIEngine.RunMethod(this,"isLinear",new System.Object[]{});
			}
		public FeatureInfoList featureInfo()
		{
			return (FeatureInfoList) APIEngine.RunMethod(this,"featureInfo",new System.Object[]{});
			}
		public FeatureInfo featureInfo(System.String tag)
		{
			return (FeatureInfo) APIEngine.RunMethod(this,"featureInfo",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag});
		}
    }
}
