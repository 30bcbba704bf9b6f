/*
 * Reads and writes named properties of a feature held by APIEngine. Each method builds an Object
 * array of marker/value pairs, a PrimitiveDataTypeSerializer constant followed by the argument. It
 * passes that array, the engine method name and this instance to APIEngine.RunMethod, then casts
 * the reply. The overload C# picks at compile time fixes the marker, so the static type of a value
 * decides how it is described to the engine. Setters return the reply cast to PropFeature, so
 * calls can be chained; getters cast to the requested primitive, array or jagged-matrix type.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
 public class PropFeatureImpl : SelectionEntityImpl, PropFeature
 {
  internal PropFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
  {
  }

  /// <summary>
  /// Example: set("n", true) sends {STRING, "n", BOOLEAN, true}. A null reply casts to null, and a
  /// chained call on it would then throw NullReferenceException.
  /// </summary>
  public PropFeature set(String name, bool value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEAN, value, });
  }

  public PropFeature set(String name, bool[] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEANARRAY, value, });
  }

  /// <summary>
  /// Matrices are jagged arrays tagged BOOLEANMATRIX; the array reference goes into the argument
  /// array without any check on row lengths.
  /// </summary>
  public PropFeature set(String name, bool[][] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEANMATRIX, value, });
  }

  /// <summary>
  /// A literal such as 2.0 binds here with marker DOUBLE, while 2 binds to the int overload below
  /// with marker INT, so the same number can reach the engine under two different markers.
  /// </summary>
  public PropFeature set(String name, double value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLE, value, });
  }

  public PropFeature set(String name, double[] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLEARRAY, value, });
  }

  public PropFeature set(String name, double[][] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLEMATRIX, value, });
  }

  public PropFeature set(String name, int value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, value, });
  }

  public PropFeature set(String name, int[] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INTARRAY, value, });
  }

  public PropFeature set(String name, int[][] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INTMATRIX, value, });
  }

  /// <summary>
  /// A bare null literal for value does not compile, since it fits the String, array and matrix
  /// overloads equally; a typed null variable picks one overload and sends null after that
  /// overload's marker.
  /// </summary>
  public PropFeature set(String name, String value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, value, });
  }

  public PropFeature set(String name, String[] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRINGARRAY, value, });
  }

  public PropFeature set(String name, String[][] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRINGMATRIX, value, });
  }

  /// <summary>
  /// setEntry targets one key of a named property; the array has six elements, {STRING, name,
  /// STRING, key, marker, value}, and the overload chooses the value's marker.
  /// </summary>
  public PropFeature setEntry(String name, String key, String value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setEntry", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key, PrimitiveDataTypeSerializer.STRING, value, });
  }

  public PropFeature setEntry(String name, String key, double value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setEntry", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key, PrimitiveDataTypeSerializer.DOUBLE, value, });
  }

  public PropFeature setEntry(String name, String key, int value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setEntry", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key, PrimitiveDataTypeSerializer.INT, value, });
  }

  public PropFeature setEntry(String name, String key, bool value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setEntry", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key, PrimitiveDataTypeSerializer.BOOLEAN, value, });
  }

  /// <summary>
  /// setIndex sends the value followed by one INT index; setIndex("n", "a", 2) becomes {STRING,
  /// "n", STRING, "a", INT, 2}.
  /// </summary>
  public PropFeature setIndex(String name, String value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, value, PrimitiveDataTypeSerializer.INT, index, });
  }

  /// <summary>
  /// The two-index form appends firstIndex and then secondIndex as separate INT pairs, eight
  /// elements in all; only the scalar String, double, int and bool values have this form, and array
  /// values take a single index.
  /// </summary>
  public PropFeature setIndex(String name, String value, int firstIndex, int secondIndex)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex, });
  }

  /// <summary>
  /// The whole array is sent under STRINGARRAY with a single index after it.
  /// </summary>
  public PropFeature setIndex(String name, String[] value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRINGARRAY, value, PrimitiveDataTypeSerializer.INT, index, });
  }

  public PropFeature setIndex(String name, double value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLE, value, PrimitiveDataTypeSerializer.INT, index, });
  }

  public PropFeature setIndex(String name, double value, int firstIndex, int secondIndex)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLE, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex, });
  }

  public PropFeature setIndex(String name, double[] value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.DOUBLEARRAY, value, PrimitiveDataTypeSerializer.INT, index, });
  }

  /// <summary>
  /// setIndex("n", 5, 0) resolves here rather than to the double overload because int is an exact
  /// match; write 5.0 to reach the double form.
  /// </summary>
  public PropFeature setIndex(String name, int value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, value, PrimitiveDataTypeSerializer.INT, index, });
  }

  public PropFeature setIndex(String name, int value, int firstIndex, int secondIndex)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex, });
  }

  public PropFeature setIndex(String name, int[] value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INTARRAY, value, PrimitiveDataTypeSerializer.INT, index, });
  }

  public PropFeature setIndex(String name, bool value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEAN, value, PrimitiveDataTypeSerializer.INT, index, });
  }

  public PropFeature setIndex(String name, bool value, int firstIndex, int secondIndex)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEAN, value, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex, });
  }

  public PropFeature setIndex(String name, bool[] value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.BOOLEANARRAY, value, PrimitiveDataTypeSerializer.INT, index, });
  }

  public int getEntryKeyIndex(String name, String key)
  {
   // Unboxes to int, so a null or non-int reply throws rather than giving a sentinel value.
   return (int)APIEngine.RunMethod(this, "getEntryKeyIndex", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key, });
  }

  public String[] getEntryKeys(String name)
  {
   return (String[])APIEngine.RunMethod(this, "getEntryKeys", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public int[] getIntArray(String name)
  {
   return (int[])APIEngine.RunMethod(this, "getIntArray", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public int[][] getIntMatrix(String name)
  {
   // Returned as a jagged int[][]; the reference cast lets a null reply pass through as null.
   return (int[][])APIEngine.RunMethod(this, "getIntMatrix", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public bool getBoolean(String name)
  {
   // The value-type getters (getBoolean, getDouble, getInt) unbox, which needs the exact boxed
   // type; for example, a boxed int read through getDouble throws InvalidCastException.
   return (bool)APIEngine.RunMethod(this, "getBoolean", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public bool[] getBooleanArray(String name)
  {
   return (bool[])APIEngine.RunMethod(this, "getBooleanArray", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public bool[][] getBooleanMatrix(String name)
  {
   return (bool[][])APIEngine.RunMethod(this, "getBooleanMatrix", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public double getDouble(String name)
  {
   return (double)APIEngine.RunMethod(this, "getDouble", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public String getString(String name)
  {
   return (String)APIEngine.RunMethod(this, "getString", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  /// <summary>
  /// getString has four forms that share one engine name and differ only in the pairs they send:
  /// none, one INT index, two INT indices, or a STRING key.
  /// </summary>
  public String getString(String name, int index)
  {
   return (String)APIEngine.RunMethod(this, "getString", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, index, });
  }

  public String getString(String name, int firstIndex, int secondIndex)
  {
   return (String)APIEngine.RunMethod(this, "getString", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, secondIndex, });
  }

  /// <summary>
  /// The key goes under STRING, so getString(name, "k") and getString(name, 3) reach the engine
  /// with different markers.
  /// </summary>
  public String getString(String name, String key)
  {
   return (String)APIEngine.RunMethod(this, "getString", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.STRING, key, });
  }

  public double[] getDoubleArray(String name)
  {
   return (double[])APIEngine.RunMethod(this, "getDoubleArray", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public double[][] getDoubleMatrix(String name)
  {
   return (double[][])APIEngine.RunMethod(this, "getDoubleMatrix", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public String[] getStringArray(String name)
  {
   return (String[])APIEngine.RunMethod(this, "getStringArray", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public String[][] getStringMatrix(String name)
  {
   return (String[][])APIEngine.RunMethod(this, "getStringMatrix", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public int getInt(String name)
  {
   return (int)APIEngine.RunMethod(this, "getInt", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public String getValueType(String name)
  {
   // Sends only the property name as one STRING pair; the reply is cast to String, so a null reply
   // comes back as null.
   return (String)APIEngine.RunMethod(this, "getValueType", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public String getType()
  {
   return (String)APIEngine.RunMethod(this, "getType", new Object[] {  });
  }

  public String[] properties()
  {
   return (String[])APIEngine.RunMethod(this, "properties", new Object[] {  });
  }

  public AbstractSelection selection(String name)
  {
   // The reply is cast to AbstractSelection, which AbstractSelectionImpl implements, so selection
   // methods such as entities can be called on the result.
   return (AbstractSelection)APIEngine.RunMethod(this, "selection", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public bool hasSelection()
  {
   return (bool)APIEngine.RunMethod(this, "hasSelection", new Object[] {  });
  }

  public bool hasProperty(String name)
  {
   return (bool)APIEngine.RunMethod(this, "hasProperty", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }

  public PropFeature remove(String name, int index)
  {
   // Sends the name and one INT index; like the setters, it returns the reply cast to PropFeature
   // for chaining.
   return (PropFeature)APIEngine.RunMethod(this, "remove", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, index, });
  }

  public PropFeature move(String name, int firstIndex, int lastIndex, int newPosition)
  {
   // Sends three INT pairs after the name, in the order firstIndex, lastIndex, newPosition;
   // swapping arguments at a call site changes which value the engine sees in each slot.
   return (PropFeature)APIEngine.RunMethod(this, "move", new Object[] { PrimitiveDataTypeSerializer.STRING, name, PrimitiveDataTypeSerializer.INT, firstIndex, PrimitiveDataTypeSerializer.INT, lastIndex, PrimitiveDataTypeSerializer.INT, newPosition, });
  }

  public String[] getAllowedPropertyValues(String name)
  {
   // A null reply stays null instead of becoming an empty array.
   return (String[])APIEngine.RunMethod(this, "getAllowedPropertyValues", new Object[] { PrimitiveDataTypeSerializer.STRING, name, });
  }
 }
}
