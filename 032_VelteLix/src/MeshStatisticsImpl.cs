/*
 * Wraps a mesh statistics object derived from SelectionEntityImpl. It shares many query names with
 * MeshSequenceImpl and adds getTypeDescriptions and getMaxDimension. Each getter sends its own
 * name and any STRING- or INT-tagged arguments to APIEngine.RunMethod, then casts the reply. The
 * class holds no fields, so the engine answers every call when it is made.
 */
using System;
using VelteLix.Engine;
using Communication;

namespace VelteLix
{
  public class MeshStatisticsImpl: SelectionEntityImpl, MeshStatistics
  {
    /// <summary>
    /// Internal constructor: the model and object IDs go straight to SelectionEntityImpl.
    /// </summary>
    internal MeshStatisticsImpl(Int32 ModelID, Int32 ObjectID)
      : base(ModelID, ObjectID)
    {
    }

    public Int32 getNumElem()
    {
      return (Int32)APIEngine.RunMethod(this, "getNumElem");
    }
    public Int32 getNumElem(String type)
    {
      return (Int32)APIEngine.RunMethod(this, "getNumElem", new object[] { PrimitiveDataTypeSerializer.STRING, type });
    }
    public String[] getTypes()
    {
      return (String[])APIEngine.RunMethod(this, "getTypes");
    }
    public String[] getTypeDescriptions()
    {
      // The reply must be a String array; a reply of any other type throws, and a null reply comes
      // back as null.
      return (String[])APIEngine.RunMethod(this, "getTypeDescriptions");
    }
    public Double getMinQuality()
    {
      return (Double)APIEngine.RunMethod(this, "getMinQuality");
    }
    public Double getMinQuality(String type)
    {
      return (Double)APIEngine.RunMethod(this, "getMinQuality", new object[] { PrimitiveDataTypeSerializer.STRING, type });
    }
    public Double getMeanQuality()
    {
      return (Double)APIEngine.RunMethod(this, "getMeanQuality");
    }
    public Double getMeanQuality(String type)
    {
      return (Double)APIEngine.RunMethod(this, "getMeanQuality", new object[] { PrimitiveDataTypeSerializer.STRING, type });
    }
    public Int32[] getQualityDistr(Int32 size)
    {
      return (Int32[])APIEngine.RunMethod(this, "getQualityDistr", new object[] { PrimitiveDataTypeSerializer.INT, size });
    }
    public Int32[] getQualityDistr(String type, Int32 size)
    {
      // Pairs go out in parameter order: STRING, type, then INT, size.
      return (Int32[])APIEngine.RunMethod(this, "getQualityDistr", new object[] { PrimitiveDataTypeSerializer.STRING, type, PrimitiveDataTypeSerializer.INT, size });
    }
    public Int32 getMaxDimension(String type)
    {
      // The type is the only argument, so this call has no overload that takes no arguments.
      return (Int32)APIEngine.RunMethod(this, "getMaxDimension", new object[] { PrimitiveDataTypeSerializer.STRING, type });
    }
    public Double getMinVolume()
    {
      return (Double)APIEngine.RunMethod(this, "getMinVolume");
    }
    public Double getMinVolume(String type)
    {
      return (Double)APIEngine.RunMethod(this, "getMinVolume", new object[] { PrimitiveDataTypeSerializer.STRING, type });
    }
    public Double getMaxVolume()
    {
      return (Double)APIEngine.RunMethod(this, "getMaxVolume");
    }
    public Double getMaxVolume(String type)
    {
      return (Double)APIEngine.RunMethod(this, "getMaxVolume", new object[] { PrimitiveDataTypeSerializer.STRING, type });
    }
    public Double getVolume()
    {
      return (Double)APIEngine.RunMethod(this, "getVolume");
    }
    public Double getVolume(String type)
    {
      return (Double)APIEngine.RunMethod(this, "getVolume", new object[] { PrimitiveDataTypeSerializer.STRING, type });
    }
    public Double getMaxGrowthRate()
    {
      return (Double)APIEngine.RunMethod(this, "getMaxGrowthRate");
    }
    public Double getMeanGrowthRate()
    {
      return (Double)APIEngine.RunMethod(this, "getMeanGrowthRate");
    }
    public Boolean isComplete()
    {
      // Unboxing to Boolean throws if the reply is null or is not a boxed bool.
      return (Boolean)APIEngine.RunMethod(this, "isComplete");
    }
    public Boolean isEmpty()
    {
      return (Boolean)APIEngine.RunMethod(this, "isEmpty");
    }
  }
}
