/*
 * Declares an application feature that nests child features, runs string actions returning string
 * arrays, and creates children by tag.
 */
namespace VelteLix.ApplicationPkg
{

	public interface AppFeature : PropFeature, SelectionEntity
	{
	  AppFeatureList feature();
	  AppFeature feature(string tag);
	  string[] run(string action);

	  AppFeature create(string tag, string oper);
	}
}
