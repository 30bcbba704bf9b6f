using VelteLix.Engine;
namespace VelteLix
{
	public class ShapeFeatureImpl : ModelEntityImpl, ShapeFeature
	{

		internal ShapeFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}

		public string shape()
		{
            return (string)APIEngine.RunMethod(this, "shape", new object[] { });
		}

		public string[] properties()
		{
            return (string[])APIEngine.RunMethod(this, "properties", new object[] { });
		}

		public ShapeFeature set(string name, string value)
		{
			return (ShapeFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 0, value});
		}

		public ShapeFeature set(string name, string[] value)
		{
			return (ShapeFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 1, value});
		}

		public ShapeFeature set(string name, int value)
		{
			return (ShapeFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 5, value});
		}

		public string getString(string name)
		{
			return (string)APIEngine.RunMethod(this, "getString", new object[] {0, name});
		}

		public string[] getStringArray(string name)
		{
			return (string[])APIEngine.RunMethod(this, "getStringArray", new object[] {0, name});
		}

		public int getInt(string name)
		{
			return (int)APIEngine.RunMethod(this, "getInt", new object[] {0, name});
		}

		public string getValueType(string name)
		{
			return (string)APIEngine.RunMethod(this, "getValueType", new object[] {0, name});
		}
    }
}
