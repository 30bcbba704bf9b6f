/*
 * Reads and writes an integer order on a rule feature through APIEngine.RunMethod, and pairs the
 * feature with a list type that only passes its IDs to the base.
 */
using VelteLix.Engine;

namespace VelteLix
{
	public class IntRuleFeatureImpl : ModelEntityImpl, IntRuleFeature
	{
		internal IntRuleFeatureImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public int order()
		{
			// Unboxing requires the returned object to be a boxed int; null or any other boxed
			// type throws at this cast.
			return (int) APIEngine.RunMethod(this,"order");
		}

		public void order(int gporder)
		{
			APIEngine.RunMethod(this,"order",PrimitiveDataTypeSerializer.INT,gporder);
		}
	}

	public class IntRuleFeatureListImpl : GenericModelEntityListImpl<IntRuleFeature>, IntRuleFeatureList
	{
		internal IntRuleFeatureListImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}
	}
}
