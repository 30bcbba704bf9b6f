/*
 * Declares a movable property feature list whose create builds a table feature from a tag and a
 * type.
 */
namespace VelteLix
{

	public interface TableFeatureList : PropFeatureList, IListMove
	{
	  TableFeature create(string tag, string type);
	}
}
