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
			return (ElemFeature) APIEngine.RunMethod(this,"create",new System.Object[]{0,tag,0,type});
			}
		public ElemFeature create(System.String type)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"create",new System.Object[]{0,type});
		}
    }
}
