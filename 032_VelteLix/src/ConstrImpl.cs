/*
 * Wraps one engine-side Constr object, named by a model ID and an object ID, and forwards each
 * call to APIEngine.RunMethod by name. Each argument goes out as a type marker followed by its
 * value, and the reply is cast to the declared return type.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ConstrImpl:ModelEntityImpl,Constr
    {
	
		internal ConstrImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public System.Int32 global()
		{
			return (System.Int32) APIEngine.RunMethod(this,"global",new System.Object[]{});
			}
		/// <summary>
		/// This is the setter half of the global pair. The integer goes out after an INT marker,
		/// and the engine's reply is cast to Constr, so a reply of any other type throws
		/// InvalidCastException here.
		/// </summary>
		public Constr global(System.Int32 nglobal)
		{
			return (Constr) APIEngine.RunMethod(this,"global",new System.Object[]{PrimitiveDataTypeSerializer.INT,nglobal});
			}
		public Constr shape(System.String[] shtags)
		{
			return (Constr) APIEngine.RunMethod(this,"shape",new System.Object[]{PrimitiveDataTypeSerializer.STRINGARRAY,shtags});
			}
		public System.String[] shape()
		{
			return (System.String[]) APIEngine.RunMethod(this,"shape",new System.Object[]{});
			}
		public ConstrFeatureList feature()
		{
			return (ConstrFeatureList) APIEngine.RunMethod(this,"feature",new System.Object[]{});
			}
		public ConstrFeature feature(System.String tag)
		{
			return (ConstrFeature) APIEngine.RunMethod(this,"feature",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag});
			}
		public ConstrFeature create(System.String tag)
		{
			return (ConstrFeature) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag});
		}
    }
}
