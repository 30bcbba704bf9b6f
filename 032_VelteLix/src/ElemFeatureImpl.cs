using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ElemFeatureImpl:SelectionEntityImpl,ElemFeature
    {
	
		internal ElemFeatureImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public ElemFeatureList field()
		{
			return (ElemFeatureList) APIEngine.RunMethod(this,"field",new System.Object[]{});
			}
		public ElemFeature field(System.String name)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"field",new System.Object[]{0,name});
			}
		public ElemFeatureList pos()
		{
			return (ElemFeatureList) APIEngine.RunMethod(this,"pos",new System.Object[]{});
			}
		public ElemFeature pos(System.Int32 index)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"pos",new System.Object[]{5,index});
			}
		public System.String value()
		{
			return (System.String) APIEngine.RunMethod(this,"value",new System.Object[]{});
			}
		public ElemFeature value(System.String value)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"value",new System.Object[]{0,value});
			}
		public ElemFeature set(System.String name,System.String value)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"set",new System.Object[]{0,name,0,value});
			}
		public ElemFeature set(System.String name,System.String[] value)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"set",new System.Object[]{0,name,1,value});
			}
		public ElemFeature set(System.String name,System.String[][] value)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"set",new System.Object[]{0,name,2,value});
		}
    }
}
