/*
 * Names for the type codes that go in front of each argument of an API call. They are the codes of
 * PrimitiveDataTypeSerializer, so Serialize reads them as the boxed int it expects.
 */
namespace VelteLix.Engine
{
	/// <summary>
	/// Codes used by the list and feature proxies: a tag or name, a position or order, a list of
	/// names, a number.
	/// </summary>
	public static class CommandFlags
	{
		public const int NONE = PrimitiveDataTypeSerializer.STRING;
		public const int MULTIPLE = PrimitiveDataTypeSerializer.INT;
		public const int ARRAY = PrimitiveDataTypeSerializer.STRINGARRAY;
		public const int NUMERIC = PrimitiveDataTypeSerializer.DOUBLE;
	}

	/// <summary>
	/// Codes used by the study and solver proxies.
	/// </summary>
	public static class ArgType
	{
		public const int Int = PrimitiveDataTypeSerializer.INT;
		public const int Str = PrimitiveDataTypeSerializer.STRING;
		public const int DoubleVar = PrimitiveDataTypeSerializer.DOUBLEARRAY;
		public const int Boolean = PrimitiveDataTypeSerializer.BOOLEAN;
		public const int StrArr = PrimitiveDataTypeSerializer.STRINGARRAY;
	}

	/// <summary>
	/// Codes used by the selection and geometry proxies.
	/// </summary>
	public static class APIBaseType
	{
		public const int String = PrimitiveDataTypeSerializer.STRING;
		public const int Integer = PrimitiveDataTypeSerializer.INT;
		public const int IntegerArray = PrimitiveDataTypeSerializer.INTARRAY;
		public const int Double = PrimitiveDataTypeSerializer.DOUBLE;
		public const int DoubleArray = PrimitiveDataTypeSerializer.DOUBLEARRAY;
		public const int Boolean = PrimitiveDataTypeSerializer.BOOLEAN;
		public const int StringArray = PrimitiveDataTypeSerializer.STRINGARRAY;
	}
}
