/*
 * All view-feature behaviour comes from PropFeatureImpl; this class only forwards the IDs.
 */
namespace VelteLix
{
	public class ViewFeatureImpl : PropFeatureImpl, ViewFeature
	{

		internal ViewFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}
    }
}
