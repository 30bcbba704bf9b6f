namespace VelteLix
{

	/// <summary>
	/// Declares a shape feature whose named properties are set and read as a string, a string array
	/// or an int. getValueType reports the value type of each name.
	/// </summary>
	public interface ShapeFeature : ModelEntity, PrimitiveModelEntity, StudyContainer
	{
	  string shape();
	  string[] properties();
	  ShapeFeature set(string name, string value);
	  ShapeFeature set(string name, string[] value);
	  ShapeFeature set(string name, int value);
	  string getString(string name);
	  string[] getStringArray(string name);
	  int getInt(string name);
	  string getValueType(string name);
	}
}
