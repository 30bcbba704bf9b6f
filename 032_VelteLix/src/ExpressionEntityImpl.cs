/*
 * Manages a table of named variables. set, remove, descr and rename change entries by name and
 * return the engine's reply cast to ExpressionBase, while varnames, get and the one-argument descr
 * read entries back. Every call goes through APIEngine.RunMethod, with the method name as a string
 * and the arguments as marker/value pairs.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ExpressionEntityImpl:SelectionEntityImpl,ExpressionEntity
    {
	
		internal ExpressionEntityImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public ExpressionBase set(System.String var,System.String expr)
		{
			return (ExpressionBase) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRING,var,PrimitiveDataTypeSerializer.STRING,expr});
			}
		public ExpressionBase set(System.String var,System.String expr,System.String descr)
		{
			return (ExpressionBase) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRING,var,PrimitiveDataTypeSerializer.STRING,expr,PrimitiveDataTypeSerializer.STRING,descr});
			}
		public ExpressionBase remove(System.String var)
		{
			return (ExpressionBase) APIEngine.RunMethod(this,"remove",new System.Object[]{PrimitiveDataTypeSerializer.STRING,var});
			}
		public ExpressionBase descr(System.String var,System.String descr)
		{
			return (ExpressionBase) APIEngine.RunMethod(this,"descr",new System.Object[]{PrimitiveDataTypeSerializer.STRING,var,PrimitiveDataTypeSerializer.STRING,descr});
			}
		/// <summary>
		/// In this numeric overload the value goes out under the DOUBLE marker and is not turned
		/// into a string here. So set("x", 2.5) and set("x", "2.5") reach the engine with different
		/// markers.
		/// </summary>
		public ExpressionBase set(System.String var,double expr)
		{
			return (ExpressionBase) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRING,var,PrimitiveDataTypeSerializer.DOUBLE,expr});
			}
		public ExpressionBase set(System.String var,double expr,System.String descr)
		{
			return (ExpressionBase) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRING,var,PrimitiveDataTypeSerializer.DOUBLE,expr,PrimitiveDataTypeSerializer.STRING,descr});
			}
		public System.String[] varnames()
		{
			return (System.String[]) APIEngine.RunMethod(this,"varnames",new System.Object[]{});
			}
		public System.String get(System.String var)
		{
			return (System.String) APIEngine.RunMethod(this,"get",new System.Object[]{PrimitiveDataTypeSerializer.STRING,var});
			}
		/// <summary>
		/// Shares the name "descr" with the two-argument setter. One STRING pair means read and two
		/// mean write, so dropping the second argument turns a write into a read.
		/// </summary>
		public System.String descr(System.String var)
		{
			return (System.String) APIEngine.RunMethod(this,"descr",new System.Object[]{PrimitiveDataTypeSerializer.STRING,var});
			}
		public ExpressionBase rename(System.String oldName,System.String newName)
		{
			return (ExpressionBase) APIEngine.RunMethod(this,"rename",new System.Object[]{PrimitiveDataTypeSerializer.STRING,oldName,PrimitiveDataTypeSerializer.STRING,newName});
		}
    }
}
