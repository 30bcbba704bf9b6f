/*
 * Reads and writes named properties of a shape feature by forwarding each call to
 * APIEngine.RunMethod with type-tagged arguments and casting the reply. Setters return the reply
 * cast to ShapeFeature, and only string, string-array and int values can be written. Getters read
 * the same three types, and getValueType reports the type of a named property.
 */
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

		/// <summary>
		/// set("n", 2.5) does not compile here: there is no double overload, and double has no
		/// implicit conversion to int or string.
		/// </summary>
		public ShapeFeature set(string name, string value)
		{
			return (ShapeFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, value});
		}

		public ShapeFeature set(string name, string[] value)
		{
			return (ShapeFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRINGARRAY, value});
		}

		public ShapeFeature set(string name, int value)
		{
			return (ShapeFeature)APIEngine.RunMethod(this, "set", new object[] {PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, value});
		}

		public string getString(string name)
		{
			return (string)APIEngine.RunMethod(this, "getString", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public string[] getStringArray(string name)
		{
			return (string[])APIEngine.RunMethod(this, "getStringArray", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public int getInt(string name)
		{
			// A reply boxed as anything other than int throws on unboxing, and so does a null
			// reply.
			return (int)APIEngine.RunMethod(this, "getInt", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}

		public string getValueType(string name)
		{
			return (string)APIEngine.RunMethod(this, "getValueType", new object[] {PrimitiveDataTypeSerializer.STRING, name});
		}
    }
}
