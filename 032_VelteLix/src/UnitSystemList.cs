/*
 * Declares a list of unit systems created by name, plus builtInTags, which returns a string array.
 */
namespace VelteLix
{

	public interface UnitSystemList : ModelEntityList<UnitSystem>
	{
	  UnitSystem create(string name);

	  string[] builtInTags();
	}
}
