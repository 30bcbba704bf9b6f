/*
 * Declares a movable property feature list whose create builds a study feature from a tag and a
 * type.
 */
namespace VelteLix
{

	public interface StudyFeatureList : PropFeatureList, IListMove
	{
	  StudyFeature create(string tag, string type);
	}
}
