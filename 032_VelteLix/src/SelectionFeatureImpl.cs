using VelteLix.Engine;
namespace VelteLix
{
	public class SelectionFeatureImpl : SelectionImpl, SelectionFeature
	{

		internal SelectionFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
		{
		}

		public new SelectionFeature model(string modelTag)
		{
			return (SelectionFeature)APIEngine.RunMethod(this, "model", new object[] {0, modelTag});
		}

		public new PropFeature set(string name, bool value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 3, value});
		}

		public new PropFeature set(string name, bool[] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 4, value});
		}

		public new PropFeature set(string name, bool[][] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 20, value});
		}

		public new PropFeature set(string name, double value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 12, value});
		}

		public new PropFeature set(string name, double[] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 13, value});
		}

		public new PropFeature set(string name, double[][] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 14, value});
		}

		public new PropFeature set(string name, int value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 5, value});
		}

		public new PropFeature set(string name, int[] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 6, value});
		}

		public new PropFeature set(string name, int[][] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 7, value});
		}

		public new PropFeature set(string name, string value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 0, value});
		}

		public new PropFeature set(string name, string[] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 1, value});
		}

		public new PropFeature set(string name, string[][] value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "set", new object[] {0, name, 2, value});
		}

		public new PropFeature setEntry(string name, string key, string value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setEntry", new object[] {0, name, 0, key, 0, value});
		}

		public new PropFeature setEntry(string name, string key, double value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setEntry", new object[] {0, name, 0, key, 12, value});
		}

		public new PropFeature setEntry(string name, string key, int value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setEntry", new object[] {0, name, 0, key, 5, value});
		}

		public new PropFeature setEntry(string name, string key, bool value)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setEntry", new object[] {0, name, 0, key, 3, value});
		}

		public new PropFeature setIndex(string name, string value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 0, value, 5, index});
		}

		public new PropFeature setIndex(string name, string value, int firstIndex, int secondIndex)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 0, value, 5, firstIndex, 5, secondIndex});
		}

		public new PropFeature setIndex(string name, string[] value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 1, value, 5, index});
		}

		public new PropFeature setIndex(string name, double value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 12, value, 5, index});
		}

		public new PropFeature setIndex(string name, double value, int firstIndex, int secondIndex)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 12, value, 5, firstIndex, 5, secondIndex});
		}

		public new PropFeature setIndex(string name, double[] value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 13, value, 5, index});
		}

		public new PropFeature setIndex(string name, int value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 5, value, 5, index});
		}

		public new PropFeature setIndex(string name, int value, int firstIndex, int secondIndex)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 5, value, 5, firstIndex, 5, secondIndex});
		}

		public new PropFeature setIndex(string name, int[] value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 6, value, 5, index});
		}

		public new PropFeature setIndex(string name, bool value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 3, value, 5, index});
		}

		public new PropFeature setIndex(string name, bool value, int firstIndex, int secondIndex)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 3, value, 5, firstIndex, 5, secondIndex});
		}

		public new PropFeature setIndex(string name, bool[] value, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "setIndex", new object[] {0, name, 4, value, 5, index});
		}

		public new int getEntryKeyIndex(string name, string key)
		{
			return (int)APIEngine.RunMethod(this, "getEntryKeyIndex", new object[] {0, name, 0, key});
		}

		public new string[] getEntryKeys(string name)
		{
			return (string[])APIEngine.RunMethod(this, "getEntryKeys", new object[] {0, name});
		}

		public new int[] getIntArray(string name)
		{
			return (int[])APIEngine.RunMethod(this, "getIntArray", new object[] {0, name});
		}

		public new int[][] getIntMatrix(string name)
		{
			return (int[][])APIEngine.RunMethod(this, "getIntMatrix", new object[] {0, name});
		}

		public new bool getBoolean(string name)
		{
			return (bool)APIEngine.RunMethod(this, "getBoolean", new object[] {0, name});
		}

		public new bool[] getBooleanArray(string name)
		{
			return (bool[])APIEngine.RunMethod(this, "getBooleanArray", new object[] {0, name});
		}

		public new bool[][] getBooleanMatrix(string name)
		{
			return (bool[][])APIEngine.RunMethod(this, "getBooleanMatrix", new object[] {0, name});
		}

		public new double getDouble(string name)
		{
			return (double)APIEngine.RunMethod(this, "getDouble", new object[] {0, name});
		}

		public new string getString(string name)
		{
			return (string)APIEngine.RunMethod(this, "getString", new object[] {0, name});
		}

		public new string getString(string name, int index)
		{
			return (string)APIEngine.RunMethod(this, "getString", new object[] {0, name, 5, index});
		}

		public new string getString(string name, int firstIndex, int secondIndex)
		{
			return (string)APIEngine.RunMethod(this, "getString", new object[] {0, name, 5, firstIndex, 5, secondIndex});
		}

		public new string getString(string name, string key)
		{
			return (string)APIEngine.RunMethod(this, "getString", new object[] {0, name, 0, key});
		}

		public new double[] getDoubleArray(string name)
		{
			return (double[])APIEngine.RunMethod(this, "getDoubleArray", new object[] {0, name});
		}

		public new double[][] getDoubleMatrix(string name)
		{
			return (double[][])APIEngine.RunMethod(this, "getDoubleMatrix", new object[] {0, name});
		}

		public new string[] getStringArray(string name)
		{
			return (string[])APIEngine.RunMethod(this, "getStringArray", new object[] {0, name});
		}

		public new string[][] getStringMatrix(string name)
		{
			return (string[][])APIEngine.RunMethod(this, "getStringMatrix", new object[] {0, name});
		}

		public new int getInt(string name)
		{
			return (int)APIEngine.RunMethod(this, "getInt", new object[] {0, name});
		}

		public new string getValueType(string name)
		{
			return (string)APIEngine.RunMethod(this, "getValueType", new object[] {0, name});
		}

		public new string getType()
		{
			return (string)APIEngine.RunMethod(this, "getType", new object[] {});
		}

		public new string[] properties()
		{
			return (string[])APIEngine.RunMethod(this, "properties", new object[] {});
		}

		public new AbstractSelection selection(string name)
		{
			return (AbstractSelection)APIEngine.RunMethod(this, "selection", new object[] {0, name});
		}

        public new bool hasSelection()
        {
            return (bool)APIEngine.RunMethod(this, "hasSelection", new object[] { });
        }

        public new bool hasProperty(string name)
        {
            return (bool)APIEngine.RunMethod(this, "hasProperty", new object[] {0, name});
        }

		public new PropFeature remove(string name, int index)
		{
			return (PropFeature)APIEngine.RunMethod(this, "remove", new object[] {0, name, 5, index});
		}

		public new PropFeature move(string name, int firstIndex, int lastIndex, int newPosition)
		{
			return (PropFeature)APIEngine.RunMethod(this, "move", new object[] {0, name, 5, firstIndex, 5, lastIndex, 5, newPosition});
		}

		public new string[] getAllowedPropertyValues(string name)
		{
			return (string[])APIEngine.RunMethod(this, "getAllowedPropertyValues", new object[] {0, name});
		}

        public new LocalSelection selection()
		{
            return (LocalSelection)APIEngine.RunMethod(this, "selection", new object[] { });
		}
    }
}
