/*
 * Edits a selection made of named geometry objects and their integer entity numbers, forwarding
 * each call to APIEngine.RunMethod. init, set, add, remove, all, clear and named send marker/value
 * pairs and cast the reply to GeomObjectSelection, except named(), which reads back a string.
 * Overloads reuse one method name and are told apart only by their marker sequence.
 */
using System;

using VelteLix.Engine;


namespace VelteLix
{
    public class GeomObjectSelectionImpl:AbstractSelectionImpl,GeomObjectSelection
    {
	
		internal GeomObjectSelectionImpl(System.Int32 ModelID,System.Int32 ObjectID):base(ModelID,ObjectID)
		{
		}
		public GeomObjectSelection init()
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"init",new System.Object[]{});
			}
		public GeomObjectSelection init(System.Int32 dim)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"init",new System.Object[]{PrimitiveDataTypeSerializer.INT,dim});
			}
		/// <summary>
		/// Because of params, set("a","b") arrives as a two-element array and set() arrives as an
		/// empty one. Both are sent under a single STRINGARRAY marker.
		/// </summary>
		public GeomObjectSelection set(params System.String[] onames)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRINGARRAY,onames});
			}
		public GeomObjectSelection add(params System.String[] onames)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"add",new System.Object[]{PrimitiveDataTypeSerializer.STRINGARRAY,onames});
			}
		public GeomObjectSelection remove(params System.String[] onames)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"remove",new System.Object[]{PrimitiveDataTypeSerializer.STRINGARRAY,onames});
			}
		public GeomObjectSelection all(System.String oname)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"all",new System.Object[]{PrimitiveDataTypeSerializer.STRING,oname});
			}
		/// <summary>
		/// A call such as set("a", 3) binds here rather than to the params overload below, because
		/// C# prefers a method that applies without expanding params. The engine then receives
		/// STRING and INT but no INTARRAY.
		/// </summary>
		public GeomObjectSelection set(System.String oname,System.Int32 entity)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRING,oname,PrimitiveDataTypeSerializer.INT,entity});
			}
		/// <summary>
		/// set("a", 3, 5, 7) sends 3 under INT and {5, 7} under INTARRAY as separate pairs. The
		/// first entity is not merged into the array on this side.
		/// </summary>
		public GeomObjectSelection set(System.String oname,System.Int32 entity,params System.Int32[] entities)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRING,oname,PrimitiveDataTypeSerializer.INT,entity,PrimitiveDataTypeSerializer.INTARRAY,entities});
			}
		public GeomObjectSelection set(System.String oname,System.Int32[] entities)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRING,oname,PrimitiveDataTypeSerializer.INTARRAY,entities});
			}
		/// <summary>
		/// onames and the rows of entities go out as given. Nothing here checks that the two have
		/// the same length.
		/// </summary>
		public GeomObjectSelection set(System.String[] onames,System.Int32[][] entities)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"set",new System.Object[]{PrimitiveDataTypeSerializer.STRINGARRAY,onames,PrimitiveDataTypeSerializer.INTMATRIX,entities});
			}
		public GeomObjectSelection add(System.String oname,System.Int32[] entities)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"add",new System.Object[]{PrimitiveDataTypeSerializer.STRING,oname,PrimitiveDataTypeSerializer.INTARRAY,entities});
			}
		public GeomObjectSelection add(System.String oname,System.Int32 entity,params System.Int32[] entities)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"add",new System.Object[]{PrimitiveDataTypeSerializer.STRING,oname,PrimitiveDataTypeSerializer.INT,entity,PrimitiveDataTypeSerializer.INTARRAY,entities});
			}
		/// <summary>
		/// The first entity travels under INT and the rest under INTARRAY. There is no two-argument
		/// remove(string, int), so remove("a", 3) lands here and still sends an INTARRAY pair
		/// holding an empty array.
		/// </summary>
		public GeomObjectSelection remove(System.String oname,System.Int32 entity,params System.Int32[] entities)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"remove",new System.Object[]{PrimitiveDataTypeSerializer.STRING,oname,PrimitiveDataTypeSerializer.INT,entity,PrimitiveDataTypeSerializer.INTARRAY,entities});
			}
		public GeomObjectSelection remove(System.String oname,System.Int32[] entities)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"remove",new System.Object[]{PrimitiveDataTypeSerializer.STRING,oname,PrimitiveDataTypeSerializer.INTARRAY,entities});
			}
		public GeomObjectSelection clear(System.String oname)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"clear",new System.Object[]{PrimitiveDataTypeSerializer.STRING,oname});
			}
		public GeomObjectSelection named(System.String selTag)
		{
			return (GeomObjectSelection) APIEngine.RunMethod(this,"named",new System.Object[]{PrimitiveDataTypeSerializer.STRING,selTag});
			}
		/// <summary>
		/// This is the reader overload of named. It takes no arguments, and its reply is cast to
		/// string, not to GeomObjectSelection.
		/// </summary>
		public System.String named()
		{
			return (System.String) APIEngine.RunMethod(this,"named",new System.Object[]{});
		}
    }
}
