/*
 * A property group holding string or double parameters, whole or at an int pos, with declared
 * inputs, information entries and functions. hasParam and getValueType let callers check a name
 * before reading it with getString or getStringArray.
 */
using System;

namespace VelteLix {
	public interface MaterialModel : ModelEntity, ParameterContainer {
		String[]			input();
		MaterialModel		addInput(String quantity);
		MaterialModel		removeInput(String quantity);
		InformationList		info();
		Information			info(String name);		
		String    getString(String  pname);
		String[]  getStringArray(String pname);
		MaterialModel set(String pname, String value);
		MaterialModel set(String pname, double value);
		MaterialModel set(String pname, String[] value);
		MaterialModel set(String pname, double[] value);
		MaterialModel set(String pname, int pos, String value);
		MaterialModel set(String pname, int pos, double value);
		bool    hasParam(String pname);
		String  getValueType(String name);
		/// <summary>
		/// The size getter returns an int array and the setter takes one, so a parameter's size is
		/// made of several integers rather than a single count.
		/// </summary>
		int[]   size(String pname);
		MaterialModel    size(String pname, int[] size);
		FunctionFeatureList     func();
		FunctionFeature         func(String tag);
	}

	public interface MaterialModelList : ModelEntityList<MaterialModel> {
		MaterialModel		create(String tag, String descr);
	}
}
