/*
 * Wraps a mesh sequence object that lives in the engine. Every method sends its own name, plus any
 * arguments, to APIEngine.RunMethod with this instance as the target, then casts the reply to its
 * declared return type. Arguments go as one flat object array of type tag and value pairs, in
 * parameter order. The class keeps no fields, so nothing is cached and each call is a separate
 * request. Void methods throw away the reply.
 */
using System;
using VelteLix.Engine;
using Communication;

namespace VelteLix
{
  public class MeshSequenceImpl: ModelEntityImpl, MeshSequence
  {
    /// <summary>
    /// Internal, so only code in this assembly can create instances; both IDs are handed unchanged
    /// to ModelEntityImpl.
    /// </summary>
    internal MeshSequenceImpl(Int32 ModelID, Int32 ObjectID)
      : base(ModelID, ObjectID)
    {
    }

    public Double getMinQuality()
    {
      // Unboxing needs an exact boxed Double, so a reply of any other type throws
      // InvalidCastException, and a null reply throws NullReferenceException.
      return (Double)APIEngine.RunMethod(this, "getMinQuality");
    }
    public Double getMinQuality(String type)
    {
      // This sends the same engine name as the overload with no arguments, so the only difference
      // between the two calls is the one STRING pair in the array.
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
      // Tags and values alternate in parameter order, so four items go out: STRING, type, INT,
      // size.
      return (Int32[])APIEngine.RunMethod(this, "getQualityDistr", new object[] { PrimitiveDataTypeSerializer.STRING, type, PrimitiveDataTypeSerializer.INT, size });
    }
    public Double getMaxGrowthRate()
    {
      return (Double)APIEngine.RunMethod(this, "getMaxGrowthRate");
    }
    public Double getMeanGrowthRate()
    {
      return (Double)APIEngine.RunMethod(this, "getMeanGrowthRate");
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

    public VelteLix.MeshStatistics stat()
    {
      // This is a reference cast, so a null reply comes back as null instead of throwing, while a
      // reply that is not a MeshStatistics throws.
      return (VelteLix.MeshStatistics)APIEngine.RunMethod(this, "stat");
    }

    public Int32 getSDim()
    {
      return (Int32)APIEngine.RunMethod(this, "getSDim");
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
    public Boolean isComplete()
    {
      return (Boolean)APIEngine.RunMethod(this, "isComplete");
    }
    public Boolean isEmpty()
    {
      return (Boolean)APIEngine.RunMethod(this, "isEmpty");
    }

    public VelteLix.MeshExport export()
    {
      return (VelteLix.MeshExport)APIEngine.RunMethod(this, "export");
    }

    public VelteLix.MeshFeature create(String tag, String oper)
    {
      return (VelteLix.MeshFeature)APIEngine.RunMethod(this, "create", new object[] { PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper });
    }
    public Boolean isAutomatic()
    {
      return (Boolean)APIEngine.RunMethod(this, "isAutomatic");
    }
    public void automatic(Boolean automatic)
    {
      // The flag goes under the BOOLEAN tag and the engine's reply is dropped.
      APIEngine.RunMethod(this, "automatic", new object[] { PrimitiveDataTypeSerializer.BOOLEAN, automatic });
      return;
    }
    public Double autoMeshSize()
    {
      return (Double)APIEngine.RunMethod(this, "autoMeshSize");
    }

    public VelteLix.MeshSequence autoMeshSize(Double size)
    {
      // Sends the DOUBLE-tagged size and casts the reply to MeshSequence, where the getter
      // overload above returns a Double.
      return (VelteLix.MeshSequence)APIEngine.RunMethod(this, "autoMeshSize", new object[] { PrimitiveDataTypeSerializer.DOUBLE, size });
    }
    public void clearMesh()
    {
      APIEngine.RunMethod(this, "clearMesh");
      return;
    }
    public Int32[] getGeomEntities(String type)
    {
      return (Int32[])APIEngine.RunMethod(this, "getGeomEntities", new object[] { PrimitiveDataTypeSerializer.STRING, type });
    }

    public Int32 getNumVertex()
    {
      return (Int32)APIEngine.RunMethod(this, "getNumVertex");
    }

    public VelteLix.MeshData data()
    {
      return (VelteLix.MeshData)APIEngine.RunMethod(this, "data");
    }
    public Double[][] getVertex()
    {
      return (Double[][])APIEngine.RunMethod(this, "getVertex");
    }
    public Double[][] getVertex(Int32 position, Int32 number)
    {
      // Two INT pairs go out, position first and then number. The reply must be a jagged
      // Double[][], because a rectangular Double[,] would fail this cast.
      return (Double[][])APIEngine.RunMethod(this, "getVertex", new object[] { PrimitiveDataTypeSerializer.INT, position, PrimitiveDataTypeSerializer.INT, number });
    }
    public Int32[][] getElem(String type)
    {
      return (Int32[][])APIEngine.RunMethod(this, "getElem", new object[] { PrimitiveDataTypeSerializer.STRING, type });
    }
    public Int32[][] getElem(String type, Int32 position, Int32 number)
    {
      // Six items go out, in the order type, position, number.
      return (Int32[][])APIEngine.RunMethod(this, "getElem", new object[] { PrimitiveDataTypeSerializer.STRING, type, PrimitiveDataTypeSerializer.INT, position, PrimitiveDataTypeSerializer.INT, number });
    }
    public Int32[] getElemEntity(String type)
    {
      return (Int32[])APIEngine.RunMethod(this, "getElemEntity", new object[] { PrimitiveDataTypeSerializer.STRING, type });
    }
    public Int32[] getElemEntity(String type, Int32 position, Int32 number)
    {
      return (Int32[])APIEngine.RunMethod(this, "getElemEntity", new object[] { PrimitiveDataTypeSerializer.STRING, type, PrimitiveDataTypeSerializer.INT, position, PrimitiveDataTypeSerializer.INT, number });
    }
    public void export(String filename)
    {
      // Sends the same engine name as export() with no arguments, but adds a filename pair and
      // drops the reply, where export() returns a MeshExport.
      APIEngine.RunMethod(this, "export", new object[] { PrimitiveDataTypeSerializer.STRING, filename });
      return;
    }
    public Boolean hasProblems()
    {
      return (Boolean)APIEngine.RunMethod(this, "hasProblems");
    }

    public VelteLix.MeshFeatureList feature()
    {
      return (VelteLix.MeshFeatureList)APIEngine.RunMethod(this, "feature");
    }

    public VelteLix.MeshFeature feature(String fname)
    {
      // The single STRING pair is all that separates this call from feature(), which gets a
      // MeshFeatureList back.
      return (VelteLix.MeshFeature)APIEngine.RunMethod(this, "feature", new object[] { PrimitiveDataTypeSerializer.STRING, fname });
    }
    public String geom()
    {
      return (String)APIEngine.RunMethod(this, "geom");
    }
    public void runCurrent()
    {
      APIEngine.RunMethod(this, "runCurrent");
      return;
    }
    public void run()
    {
      APIEngine.RunMethod(this, "run");
      return;
    }
    public void run(String fname)
    {
      // Sends the engine name "run" with a STRING pair, unlike run(). runCurrent uses its own
      // engine name.
      APIEngine.RunMethod(this, "run", new object[] { PrimitiveDataTypeSerializer.STRING, fname });
      return;
    }
    public String current()
    {
      return (String)APIEngine.RunMethod(this, "current");
    }

    public VelteLix.MeshSequence current(String fname)
    {
      // With a name this returns a MeshSequence. Without one, current() returns a String.
      return (VelteLix.MeshSequence)APIEngine.RunMethod(this, "current", new object[] { PrimitiveDataTypeSerializer.STRING, fname });
    }

    public VelteLix.GeomInfo info()
    {
      return (VelteLix.GeomInfo)APIEngine.RunMethod(this, "info");
    }

    public VelteLix.GeomInfo infoCurrent()
    {
      return (VelteLix.GeomInfo)APIEngine.RunMethod(this, "infoCurrent");
    }
  }
}
