/*
 * Adds a selection getter and file load and save calls to ExpressionEntityImpl. Each call is
 * forwarded by name to the engine, with no checks made on this side.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class ExprImpl:ExpressionEntityImpl,Expr
    {
	
		internal ExprImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public XDLocalSelection selection()
		{
			return (XDLocalSelection) APIEngine.RunMethod(this,"selection",new System.Object[]{});
			}
		public void  loadFile(System.String path)
		{
			APIEngine.RunMethod(this,"loadFile",new System.Object[]{PrimitiveDataTypeSerializer.STRING,path});
			}
		/// <summary>
		/// The delimiter is sent as a single char under the CHAR marker, so this overload cannot
		/// pass a separator longer than one character.
		/// </summary>
		public void  loadFile(System.String path,char delim)
		{
			APIEngine.RunMethod(this,"loadFile",new System.Object[]{PrimitiveDataTypeSerializer.STRING,path,PrimitiveDataTypeSerializer.CHAR,delim});
			}
		public void  loadFile(System.String path,System.String sheet,System.String cell)
		{
			APIEngine.RunMethod(this,"loadFile",new System.Object[]{PrimitiveDataTypeSerializer.STRING,path,PrimitiveDataTypeSerializer.STRING,sheet,PrimitiveDataTypeSerializer.STRING,cell});
			}
		public void  saveFile(System.String path)
		{
			APIEngine.RunMethod(this,"saveFile",new System.Object[]{PrimitiveDataTypeSerializer.STRING,path});
			}
		public void  saveFile(System.String path,char delim)
		{
			APIEngine.RunMethod(this,"saveFile",new System.Object[]{PrimitiveDataTypeSerializer.STRING,path,PrimitiveDataTypeSerializer.CHAR,delim});
			}
		/// <summary>
		/// The five values go out in the fixed order path, sheet, cell, includeHeaders, overwrite.
		/// The two flags use BOOLEAN markers, and the call returns nothing to the caller.
		/// </summary>
		public void  saveFile(System.String path,System.String sheet,System.String cell,System.Boolean includeHeaders,System.Boolean overwrite)
		{
			APIEngine.RunMethod(this,"saveFile",new System.Object[]{PrimitiveDataTypeSerializer.STRING,path,PrimitiveDataTypeSerializer.STRING,sheet,PrimitiveDataTypeSerializer.STRING,cell,PrimitiveDataTypeSerializer.BOOLEAN,includeHeaders,PrimitiveDataTypeSerializer.BOOLEAN,overwrite});
		}
    }
}
