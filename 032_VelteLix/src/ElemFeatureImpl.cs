/*
 * Reads and writes the fields, positions and values of element features through
 * APIEngine.RunMethod. Each getter and setter pair shares one method name and differs only in
 * whether marker/value pairs are sent. For example, value() sends an empty array while value(v)
 * sends one STRING pair. The three set overloads choose STRING, STRINGARRAY or STRINGMATRIX from
 * the static type of value.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ElemFeatureImpl:SelectionEntityImpl,ElemFeature
    {
	
		internal ElemFeatureImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public ElemFeatureList field()
		{
			return (ElemFeatureList) APIEngine.RunMethod(this,"field",new System.Object[]{});
			}
		public ElemFeature field(System.String name)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"field",new System.Object[]{PrimitiveDataTypeSerializer.STRING,name});
			}
		public ElemFeatureList pos()
		{
			return (ElemFeatureList) APIEngine.RunMethod(this,"pos",new System.Object[]{});
			}
		public ElemFeature pos(System.Int32 index)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"pos",new System.Object[]{PrimitiveDataTypeSerializer.INT,index});
			}
		public System.String value()
		{
			return (System.String) APIEngine.RunMethod(this,"value",new System.Object[]{});
			}
		public ElemFeature value(System.String value)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"value",new System.Object[]{PrimitiveDataTypeSerializer.STRING,value});
			}
		public ElemFeature set(System.String name,System.String value)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRING,name,PrimitiveDataTypeSerializer.STRING,value});
			}
		public ElemFeature set(System.String name,System.String[] value)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRING,name,PrimitiveDataTypeSerializer.STRINGARRAY,value});
			}
		/// <summary>
		/// A jagged string[][] goes out under STRINGMATRIX as given. Its rows are not checked for
		/// equal length here.
		/// </summary>
		public ElemFeature set(System.String name,System.String[][] value)
		{
			return (ElemFeature) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRING,name,PrimitiveDataTypeSerializer.STRINGMATRIX,value});
		}
    }
}
