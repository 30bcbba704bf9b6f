/*
 * Declares a property feature list whose create builds an application feature from a tag and an
 * oper string.
 */
namespace VelteLix.ApplicationPkg
{

	public interface AppFeatureList : PropFeatureList
	{
	  AppFeature create(string tag, string oper);
	}
}
