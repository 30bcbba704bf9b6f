using System;
using VelteLix.Engine;

namespace VelteLix
{
	public class MaterialImpl : PropFeatureImpl, Material
	{
		internal MaterialImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public InformationList info()
		{
			return (InformationList) APIEngine.RunMethod(this,"info");
		}

		public Information info(String name)
		{
			return (Information) APIEngine.RunMethod(this,"info",0,name);
		}

		public MaterialModelList propertyGroup()
		{
			return (MaterialModelList) APIEngine.RunMethod(this,"propertyGroup");
		}

		public MaterialModel propertyGroup(String group)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"propertyGroup",0,group);
		}

		public String materialType()
		{
			return (String) APIEngine.RunMethod(this,"materialType");
		}

		public Material materialType(String name)
		{
			return (Material) APIEngine.RunMethod(this,"materialType",0,name);
		}

		public XDLocalSelection selection()
		{
			return (XDLocalSelection) APIEngine.RunMethod(this,"selection");
		}

		public MaterialList feature()
		{
			return (MaterialList) APIEngine.RunMethod(this,"feature");
		}

		public Material feature(String tag)
		{
			return (Material) APIEngine.RunMethod(this,"feature",0,tag);
		}
	}

	public class MaterialListImpl : ModelEntityListImpl<Material>, MaterialList
	{
		internal MaterialListImpl(int ModelID, int ObjectID) :
			base (ModelID, ObjectID)
		{
		}

		public Material create(String tag)
		{
			return (Material) APIEngine.RunMethod(this,"create",0,tag);
		}

		public Material create(String tag, String type)
		{
			return (Material) APIEngine.RunMethod(this,"create",0,tag,0,type);
		}

		public Material create(String tag, String type, String component)
		{
			return (Material) APIEngine.RunMethod(this,"create",0,tag,0,type,0,component);
		}

		public void move(String tag, int newPosition)
		{
			APIEngine.RunMethod(this,"move",0,tag,5,newPosition);
		}
	}
}
