/*
 * Its feature() call asks the engine for the child feature list and casts the reply to
 * PropFeatureList. Subclasses such as DatasetFeatureImpl declare their own feature().
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ResultBaseFeatureImpl:PropFeatureImpl,ResultBaseFeature
    {
	
		internal ResultBaseFeatureImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public PropFeatureList feature()
		{
			return (PropFeatureList) APIEngine.RunMethod(this,"feature",new System.Object[]{});
		}
    }
}
