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
			return (DatasetFeature) APIEngine.RunMethod(this,"feature",new System.Object[]{0,tag});
			}
		public void  run()
		{
			APIEngine.RunMethod(this,"run",new System.Object[]{});
			}
		public void  createDeformedConfig(System.String gtag,System.String mtag)
		{
			APIEngine.RunMethod(this,"createDeformedConfig",new System.Object[]{0,gtag,0,mtag});
			}
		public DatasetFeature create(System.String tag,System.String oper)
		{
			return (DatasetFeature) APIEngine.RunMethod(this,"create",new System.Object[]{0,tag,0,oper});
		}
    }
}
