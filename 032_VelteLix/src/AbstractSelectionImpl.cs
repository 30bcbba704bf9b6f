/*
 * Exposes a selection object held by APIEngine as plain method calls. Each member passes its own
 * name and its arguments to APIEngine.RunMethod along with this instance, then casts the reply to
 * the declared return type. Arguments travel in an Object array as pairs: a
 * PrimitiveDataTypeSerializer marker, then the value, in parameter order. Parameterless queries
 * send an empty array.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
 public class AbstractSelectionImpl : ModelEntityImpl, AbstractSelection
 {
  /// <summary>
  /// Internal, so instances are created only from inside this assembly; ModelID and ObjectID go
  /// unchanged to ModelEntityImpl.
  /// </summary>
  internal AbstractSelectionImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
  {
  }

  public bool isGlobal()
  {
   // Unboxing to bool needs the engine to return a boxed bool; a null reply throws
   // NullReferenceException and any other type throws InvalidCastException, instead of yielding
   // false.
   return (bool)APIEngine.RunMethod(this, "isGlobal", new Object[] {  });
  }

  public bool isGeom()
  {
   return (bool)APIEngine.RunMethod(this, "isGeom", new Object[] {  });
  }

  public String geom()
  {
   return (String)APIEngine.RunMethod(this, "geom", new Object[] {  });
  }

  public int[] dimension()
  {
   return (int[])APIEngine.RunMethod(this, "dimension", new Object[] {  });
  }

  public int[] entities(int dim)
  {
   return (int[])APIEngine.RunMethod(this, "entities", new Object[] { PrimitiveDataTypeSerializer.INT, dim, });
  }

  public int[] entities(String oname, int dim)
  {
   // Uses the same engine name as the one-argument overload, but the array grows to four elements,
   // {STRING, oname, INT, dim}, with the object name first.
   return (int[])APIEngine.RunMethod(this, "entities", new Object[] { PrimitiveDataTypeSerializer.STRING, oname, PrimitiveDataTypeSerializer.INT, dim, });
  }

  public int[] interiorEntities(int dim)
  {
   return (int[])APIEngine.RunMethod(this, "interiorEntities", new Object[] { PrimitiveDataTypeSerializer.INT, dim, });
  }

  public bool isInheriting()
  {
   return (bool)APIEngine.RunMethod(this, "isInheriting", new Object[] {  });
  }

  public String[] objects()
  {
   return (String[])APIEngine.RunMethod(this, "objects", new Object[] {  });
  }
 }
}
