/*
 * Declares a movable property feature list whose create builds a view feature from a tag and a
 * type.
 */
namespace VelteLix
{

	public interface ViewFeatureList : PropFeatureList, IListMove
	{
	  ViewFeature create(string tag, string type);
	}
}
