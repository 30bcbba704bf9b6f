/*
 * Builds on PropFeatureImpl to give a material entity its information entries, property groups,
 * material type, selection and child features. MaterialListImpl creates materials with one, two or
 * three strings and moves them by tag. Every member is a single APIEngine.RunMethod call, and each
 * overload pair shares one method name that is told apart only by its arguments.
 */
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

		/// <summary>
		/// With no argument the whole InformationList comes back; the overload below narrows the
		/// call to one entry by name.
		/// </summary>
		public InformationList info()
		{
			return (InformationList) APIEngine.RunMethod(this,"info");
		}

		public Information info(String name)
		{
			return (Information) APIEngine.RunMethod(this,"info",PrimitiveDataTypeSerializer.STRING,name);
		}

		public MaterialModelList propertyGroup()
		{
			return (MaterialModelList) APIEngine.RunMethod(this,"propertyGroup");
		}

		public MaterialModel propertyGroup(String group)
		{
			return (MaterialModel) APIEngine.RunMethod(this,"propertyGroup",PrimitiveDataTypeSerializer.STRING,group);
		}

		public String materialType()
		{
			return (String) APIEngine.RunMethod(this,"materialType");
		}

		/// <summary>
		/// The returned value is cast to Material, so a chained call works on whatever entity the
		/// engine returns.
		/// </summary>
		public Material materialType(String name)
		{
			return (Material) APIEngine.RunMethod(this,"materialType",PrimitiveDataTypeSerializer.STRING,name);
		}

		public XDLocalSelection selection()
		{
			return (XDLocalSelection) APIEngine.RunMethod(this,"selection");
		}

		/// <summary>
		/// The list of child features is typed as MaterialList, the same type the list class below
		/// implements.
		/// </summary>
		public MaterialList feature()
		{
			return (MaterialList) APIEngine.RunMethod(this,"feature");
		}

		public Material feature(String tag)
		{
			return (Material) APIEngine.RunMethod(this,"feature",PrimitiveDataTypeSerializer.STRING,tag);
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
			return (Material) APIEngine.RunMethod(this,"create",PrimitiveDataTypeSerializer.STRING,tag);
		}

		/// <summary>
		/// The three create overloads all send "create" and differ only in how many STRING-tagged
		/// arguments follow, which is one, two or three.
		/// </summary>
		public Material create(String tag, String type)
		{
			return (Material) APIEngine.RunMethod(this,"create",PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,type);
		}

		public Material create(String tag, String type, String component)
		{
			return (Material) APIEngine.RunMethod(this,"create",PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.STRING,type,PrimitiveDataTypeSerializer.STRING,component);
		}

		/// <summary>
		/// newPosition is sent as an INT-tagged argument after the tag; this class performs no
		/// range check on it.
		/// </summary>
		public void move(String tag, int newPosition)
		{
			APIEngine.RunMethod(this,"move",PrimitiveDataTypeSerializer.STRING,tag,PrimitiveDataTypeSerializer.INT,newPosition);
		}
	}
}
