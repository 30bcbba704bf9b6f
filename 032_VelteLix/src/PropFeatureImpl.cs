using System;
using VelteLix.Engine;

namespace VelteLix
{
 public class PropFeatureImpl : SelectionEntityImpl, PropFeature
 {
  internal PropFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
  {
  }

  public PropFeature set(String name, bool value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 3, value, });
  }

  public PropFeature set(String name, bool[] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 4, value, });
  }

  public PropFeature set(String name, bool[][] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 20, value, });
  }

  public PropFeature set(String name, double value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 12, value, });
  }

  public PropFeature set(String name, double[] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 13, value, });
  }

  public PropFeature set(String name, double[][] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 14, value, });
  }

  public PropFeature set(String name, int value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 5, value, });
  }

  public PropFeature set(String name, int[] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 6, value, });
  }

  public PropFeature set(String name, int[][] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 7, value, });
  }

  public PropFeature set(String name, String value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 0, value, });
  }

  public PropFeature set(String name, String[] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 1, value, });
  }

  public PropFeature set(String name, String[][] value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "set", new Object[] { 0, name, 2, value, });
  }

  public PropFeature setEntry(String name, String key, String value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setEntry", new Object[] { 0, name, 0, key, 0, value, });
  }

  public PropFeature setEntry(String name, String key, double value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setEntry", new Object[] { 0, name, 0, key, 12, value, });
  }

  public PropFeature setEntry(String name, String key, int value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setEntry", new Object[] { 0, name, 0, key, 5, value, });
  }

  public PropFeature setEntry(String name, String key, bool value)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setEntry", new Object[] { 0, name, 0, key, 3, value, });
  }

  public PropFeature setIndex(String name, String value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 0, value, 5, index, });
  }

  public PropFeature setIndex(String name, String value, int firstIndex, int secondIndex)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 0, value, 5, firstIndex, 5, secondIndex, });
  }

  public PropFeature setIndex(String name, String[] value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 1, value, 5, index, });
  }

  public PropFeature setIndex(String name, double value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 12, value, 5, index, });
  }

  public PropFeature setIndex(String name, double value, int firstIndex, int secondIndex)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 12, value, 5, firstIndex, 5, secondIndex, });
  }

  public PropFeature setIndex(String name, double[] value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 13, value, 5, index, });
  }

  public PropFeature setIndex(String name, int value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 5, value, 5, index, });
  }

  public PropFeature setIndex(String name, int value, int firstIndex, int secondIndex)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 5, value, 5, firstIndex, 5, secondIndex, });
  }

  public PropFeature setIndex(String name, int[] value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 6, value, 5, index, });
  }

  public PropFeature setIndex(String name, bool value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 3, value, 5, index, });
  }

  public PropFeature setIndex(String name, bool value, int firstIndex, int secondIndex)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 3, value, 5, firstIndex, 5, secondIndex, });
  }

  public PropFeature setIndex(String name, bool[] value, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "setIndex", new Object[] { 0, name, 4, value, 5, index, });
  }

  public int getEntryKeyIndex(String name, String key)
  {
   return (int)APIEngine.RunMethod(this, "getEntryKeyIndex", new Object[] { 0, name, 0, key, });
  }

  public String[] getEntryKeys(String name)
  {
   return (String[])APIEngine.RunMethod(this, "getEntryKeys", new Object[] { 0, name, });
  }

  public int[] getIntArray(String name)
  {
   return (int[])APIEngine.RunMethod(this, "getIntArray", new Object[] { 0, name, });
  }

  public int[][] getIntMatrix(String name)
  {
   return (int[][])APIEngine.RunMethod(this, "getIntMatrix", new Object[] { 0, name, });
  }

  public bool getBoolean(String name)
  {
   return (bool)APIEngine.RunMethod(this, "getBoolean", new Object[] { 0, name, });
  }

  public bool[] getBooleanArray(String name)
  {
   return (bool[])APIEngine.RunMethod(this, "getBooleanArray", new Object[] { 0, name, });
  }

  public bool[][] getBooleanMatrix(String name)
  {
   return (bool[][])APIEngine.RunMethod(this, "getBooleanMatrix", new Object[] { 0, name, });
  }

  public double getDouble(String name)
  {
   return (double)APIEngine.RunMethod(this, "getDouble", new Object[] { 0, name, });
  }

  public String getString(String name)
  {
   return (String)APIEngine.RunMethod(this, "getString", new Object[] { 0, name, });
  }

  public String getString(String name, int index)
  {
   return (String)APIEngine.RunMethod(this, "getString", new Object[] { 0, name, 5, index, });
  }

  public String getString(String name, int firstIndex, int secondIndex)
  {
   return (String)APIEngine.RunMethod(this, "getString", new Object[] { 0, name, 5, firstIndex, 5, secondIndex, });
  }

  public String getString(String name, String key)
  {
   return (String)APIEngine.RunMethod(this, "getString", new Object[] { 0, name, 0, key, });
  }

  public double[] getDoubleArray(String name)
  {
   return (double[])APIEngine.RunMethod(this, "getDoubleArray", new Object[] { 0, name, });
  }

  public double[][] getDoubleMatrix(String name)
  {
   return (double[][])APIEngine.RunMethod(this, "getDoubleMatrix", new Object[] { 0, name, });
  }

  public String[] getStringArray(String name)
  {
   return (String[])APIEngine.RunMethod(this, "getStringArray", new Object[] { 0, name, });
  }

  public String[][] getStringMatrix(String name)
  {
   return (String[][])APIEngine.RunMethod(this, "getStringMatrix", new Object[] { 0, name, });
  }

  public int getInt(String name)
  {
   return (int)APIEngine.RunMethod(this, "getInt", new Object[] { 0, name, });
  }

  public String getValueType(String name)
  {
   return (String)APIEngine.RunMethod(this, "getValueType", new Object[] { 0, name, });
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
   return (AbstractSelection)APIEngine.RunMethod(this, "selection", new Object[] { 0, name, });
  }

  public bool hasSelection()
  {
   return (bool)APIEngine.RunMethod(this, "hasSelection", new Object[] {  });
  }

  public bool hasProperty(String name)
  {
   return (bool)APIEngine.RunMethod(this, "hasProperty", new Object[] { 0, name, });
  }

  public PropFeature remove(String name, int index)
  {
   return (PropFeature)APIEngine.RunMethod(this, "remove", new Object[] { 0, name, 5, index, });
  }

  public PropFeature move(String name, int firstIndex, int lastIndex, int newPosition)
  {
   return (PropFeature)APIEngine.RunMethod(this, "move", new Object[] { 0, name, 5, firstIndex, 5, lastIndex, 5, newPosition, });
  }

  public String[] getAllowedPropertyValues(String name)
  {
   return (String[])APIEngine.RunMethod(this, "getAllowedPropertyValues", new Object[] { 0, name, });
  }
 }
}
