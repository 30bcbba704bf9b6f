/*
 * Forwards feature lookup, run, createDeformedConfig and create for a dataset to the engine. The
 * run and createDeformedConfig calls discard the engine's reply and return nothing.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class DatasetFeatureImpl:ResultBaseFeatureImpl,DatasetFeature
    {
	
		internal DatasetFeatureImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public DatasetFeatureList feature()
		{
			return (DatasetFeatureList) APIEngine.RunMethod(this,"feature",new System.Object[]{});
			}
		public DatasetFeature feature(System.String tag)
		{
			return (DatasetFeature) APIEngine.RunMethod(this,"feature",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag});
			}
		public void  run()
		{
			APIEngine.RunMethod(this,"run",new System.Object[]{});
			}
		/// <summary>
		/// gtag and mtag go out as two STRING pairs, in that order. Nothing is checked on this
		/// side, so the values are placed in the argument array exactly as given.
		/// </summary>
		public void  createDeformedConfig(System.String gtag,System.String mtag)
		{
			APIEngine.RunMethod(this,"createDeformedConfig",new System.Object[]{PrimitiveDataTypeSerializer.STRING,gtag,PrimitiveDataTypeSerializer.STRING,mtag});
			}
		public DatasetFeature create(System.String tag,System.String oper)
		{
			return (DatasetFeature) APIEngine.RunMethod(this,"create",new System.Object[]{PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,oper});
		}
    }
}
