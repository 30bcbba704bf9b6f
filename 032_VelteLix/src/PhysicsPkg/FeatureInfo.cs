/*
 * Declares feature info whose values are read as string tables or string arrays and written as
 * string arrays, optionally with an sdim. Named locks can be queried, removed one by one or
 * cleared together.
 */
namespace VelteLix.PhysicsPkg
{

	public interface FeatureInfo : ModelEntity, PrimitiveModelEntity
	{
	  string[][] getInfoTable(string id);
	  string[][] getInfoTable(string id, params string[] options);
	  /// <summary>
	  /// The setters and clearLocks return FeatureInfo, so calls can be chained.
	  /// </summary>
	  FeatureInfo set(string name, string[] expr);
	  FeatureInfo set(string name, int sdim, string[] expr);
	  string[] getStringArray(string name);
	  string[] getStringArray(string name, int sdim);
	  bool isLocked(string name);
	  string removeLock(string name);
	  FeatureInfo clearLocks();
	}
}
