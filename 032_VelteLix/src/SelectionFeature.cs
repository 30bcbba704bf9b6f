/*
 * Declares a selection that is also a property feature, and that can be pointed at another model
 * by its tag.
 */
namespace VelteLix
{

	public interface SelectionFeature : Selection, AbstractSelection, PropFeatureWithImpl, PropFeature, SelectionEntity
	{
	  SelectionFeature model(string modelTag);
	}
}
