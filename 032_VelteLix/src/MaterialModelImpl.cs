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

		public String[] input()
		{
			return (String[]) APIEngine.RunMethod(this,"input");
		}

		public MaterialModel addInput(String quantity)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"addInput",0,quantity);
		}

		public MaterialModel removeInput(String quantity)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"removeInput",0,quantity);
		}

		public InformationList info()
		{
			return (InformationList) APIEngine.RunMethod(this,"info");
		}

		public Information info(String name)
		{
			return (Information) APIEngine.RunMethod(this,"info",0,name);
		}

		/* Interface: ParameterContainer */
		public String getString(String pname)
		{
			return (String) APIEngine.RunMethod(this,"getString",0,pname);
		}

		public String[] getStringArray(String pname)
		{
			return (String[]) APIEngine.RunMethod(this,"getStringArray",0,pname);
		}

		public MaterialModel set(String pname, String value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",0,pname,0,value);
		}

		public MaterialModel set(String pname, double value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",0,pname,12,value);
		}

		public MaterialModel set(String pname, String[] value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",0,pname,1,value);
		}

		public MaterialModel set(String pname, double[] value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",0,pname,13,value);
		}

		public MaterialModel set(String pname, int pos, String value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",0,pname,5,pos,0,value);
		}

		public MaterialModel set(String pname, int pos, double value)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"set",0,pname,5,pos,12,value);
		}

		public bool hasParam(String pname)
		{
			return (bool) APIEngine.RunMethod(this,"hasParam",0,pname);
		}

		public String getValueType(String name)
		{
			return (String) APIEngine.RunMethod(this,"getValueType",0,name);
		}

		public int[] size(String pname)
		{
			return (int[]) APIEngine.RunMethod(this,"size",0,pname);
		}

		public MaterialModel size(String pname, int[] size)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"size",0,pname,6,size);
		}

		public FunctionFeatureList func()
		{
			return (FunctionFeatureList) APIEngine.RunMethod(this,"func");
		}

		public FunctionFeature func(String tag)
		{
			return (FunctionFeature) APIEngine.RunMethod(this,"func",0,tag);
		}

		public String[] param()
		{
			return (String[]) APIEngine.RunMethod(this,"param");
		}
	}

	public class MaterialModelListImpl : ModelEntityListImpl<MaterialModel>, MaterialModelList
	{
		internal MaterialModelListImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public MaterialModel create(String tag, String descr)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"create",0,tag,0,descr);
		}
	}
}
