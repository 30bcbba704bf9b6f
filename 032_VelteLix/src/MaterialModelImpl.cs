/*
 * Holds a parameterized material model and its list. The model manages a string array of inputs,
 * information entries and function features. As a parameter container it reads, writes and sizes
 * named parameters, and each value type is sent with its own serializer tag. Every member makes
 * one APIEngine.RunMethod call and casts the result.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
	public class MaterialModelImpl : ModelEntityImpl, MaterialModel
	{
		internal MaterialModelImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		/// <summary>
		/// The returned object must be a String[]; null comes back as null, and any other array
		/// type throws at the cast.
		/// </summary>
		public String[] input()
		{
			return (String[]) APIEngine.RunMethod(this,"input");
		}

		/// <summary>
		/// addInput and removeInput each send one STRING-tagged quantity and return the cast
		/// result, so calls can be chained on it.
		/// </summary>
		public MaterialModel addInput(String quantity)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"addInput",PrimitiveDataTypeSerializer.STRING,quantity);
		}

		public MaterialModel removeInput(String quantity)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"removeInput",PrimitiveDataTypeSerializer.STRING,quantity);
		}

		public InformationList info()
		{
			return (InformationList) APIEngine.RunMethod(this,"info");
		}

		public Information info(String name)
		{
			return (Information) APIEngine.RunMethod(this,"info",PrimitiveDataTypeSerializer.STRING,name);
		}

		/* Interface: ParameterContainer */
		public String getString(String pname)
		{
			return (String) APIEngine.RunMethod(this,"getString",PrimitiveDataTypeSerializer.STRING,pname);
		}

		public String[] getStringArray(String pname)
		{
			return (String[]) APIEngine.RunMethod(this,"getStringArray",PrimitiveDataTypeSerializer.STRING,pname);
		}

		/// <summary>
		/// The six set overloads all send "set" with a STRING-tagged pname; the tag on the value,
		/// which is STRING, DOUBLE, STRINGARRAY or DOUBLEARRAY, is what tells the overloads apart.
		/// </summary>
		public MaterialModel set(String pname, String value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",PrimitiveDataTypeSerializer.STRING,pname,PrimitiveDataTypeSerializer.STRING,value);
		}

		public MaterialModel set(String pname, double value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",PrimitiveDataTypeSerializer.STRING,pname,PrimitiveDataTypeSerializer.DOUBLE,value);
		}

		public MaterialModel set(String pname, String[] value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",PrimitiveDataTypeSerializer.STRING,pname,PrimitiveDataTypeSerializer.STRINGARRAY,value);
		}

		public MaterialModel set(String pname, double[] value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",PrimitiveDataTypeSerializer.STRING,pname,PrimitiveDataTypeSerializer.DOUBLEARRAY,value);
		}

		/// <summary>
		/// The positional overloads put an INT-tagged pos between the name and the value, giving
		/// three tagged arguments, for example "p", 2, 1.5 becomes STRING, INT, DOUBLE.
		/// </summary>
		public MaterialModel set(String pname, int pos, String value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",PrimitiveDataTypeSerializer.STRING,pname,PrimitiveDataTypeSerializer.INT,pos,PrimitiveDataTypeSerializer.STRING,value);
		}

		public MaterialModel set(String pname, int pos, double value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",PrimitiveDataTypeSerializer.STRING,pname,PrimitiveDataTypeSerializer.INT,pos,PrimitiveDataTypeSerializer.DOUBLE,value);
		}

		/// <summary>
		/// Unboxing to bool throws if the result is null or not a boxed bool.
		/// </summary>
		public bool hasParam(String pname)
		{
			return (bool) APIEngine.RunMethod(this,"hasParam",PrimitiveDataTypeSerializer.STRING,pname);
		}

		public String getValueType(String name)
		{
			return (String) APIEngine.RunMethod(this,"getValueType",PrimitiveDataTypeSerializer.STRING,name);
		}

		/// <summary>
		/// The read form sends only the name, while the write form below adds an INTARRAY-tagged
		/// size; both use the method name "size".
		/// </summary>
		public int[] size(String pname)
		{
			return (int[]) APIEngine.RunMethod(this,"size",PrimitiveDataTypeSerializer.STRING,pname);
		}

		public MaterialModel size(String pname, int[] size)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"size",PrimitiveDataTypeSerializer.STRING,pname,PrimitiveDataTypeSerializer.INTARRAY,size);
		}

		public FunctionFeatureList func()
		{
			return (FunctionFeatureList) APIEngine.RunMethod(this,"func");
		}

		public FunctionFeature func(String tag)
		{
			return (FunctionFeature) APIEngine.RunMethod(this,"func",PrimitiveDataTypeSerializer.STRING,tag);
		}

		/// <summary>
		/// Unlike the lookups above, this call has no arguments and returns the names as a
		/// String[].
		/// </summary>
		public String[] param()
		{
			return (String[]) APIEngine.RunMethod(this,"param");
		}
	}

	/// <summary>
	/// The list creates a model from a tag and a descr, sent in that order as two STRING-tagged
	/// arguments.
	/// </summary>
	public class MaterialModelListImpl : ModelEntityListImpl<MaterialModel>, MaterialModelList
	{
		internal MaterialModelListImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public MaterialModel create(String tag, String descr)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"create",PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,descr);
		}
	}
}
