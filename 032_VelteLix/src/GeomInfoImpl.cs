/*
 * Queries a geometry held behind APIEngine.RunMethod: entity counts, coordinates, adjacency
 * tables, and per-edge and per-face evaluations at caller-given parameter values. Each method
 * packs its arguments as type-marker and value pairs, where INT, INTARRAY, DOUBLEARRAY and
 * DOUBLEMATRIX match the C# argument types. It then casts the returned object to a fixed array
 * rank. Value-type results (bool, int) are unboxed, so a null or differently typed result throws
 * instead of returning a default. Array results are reference casts, so null passes through
 * unchanged, and a mismatched rank or element type throws InvalidCastException. The class holds no
 * fields, so every call is a fresh query.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
  public class GeomInfoImpl : ModelEntityImpl, GeomInfo
  {
    #region Constructors

    internal GeomInfoImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

    #endregion

    #region GeomInfo Members

    public bool check()
    {
      // Unboxing a bool means a null result throws NullReferenceException rather than yielding
      // false.
      return (bool)(APIEngine.RunMethod(this, "check"));
    }

    public double[] edgeCurvature(int edge, double[] s)
    {
      // The edge index goes first, then the parameter array. For example, edgeCurvature(2, new[]
      // {0.0, 0.5}) sends {INT, 2, DOUBLEARRAY, [0.0, 0.5]} and expects a flat double[] back.
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge, PrimitiveDataTypeSerializer.DOUBLEARRAY, s};
      return (double[])(APIEngine.RunMethod(this, "edgeCurvature", Params));
    }

    public double[][] edgeDDDX(int edge, double[] s)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge, PrimitiveDataTypeSerializer.DOUBLEARRAY, s};
      // The jagged double[][] cast requires RunMethod to return exactly that CLR type; a
      // rectangular double[,] would fail the cast.
      return (double[][])(APIEngine.RunMethod(this, "edgeDDDX", Params));
    }

    public double[][] edgeDDX(int edge, double[] s)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge, PrimitiveDataTypeSerializer.DOUBLEARRAY, s};
      return (double[][])(APIEngine.RunMethod(this, "edgeDDX", Params));
    }

    public double[][] edgeDX(int edge, double[] s)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge, PrimitiveDataTypeSerializer.DOUBLEARRAY, s};
      return (double[][])(APIEngine.RunMethod(this, "edgeDX", Params));
    }

    public double[] edgeMaxFaceAngle(int[] edge, int[] face1, int[] face2)
    {
      // Three INTARRAY pairs make a six-element Params. The arrays are sent as given, with no
      // local check that edge, face1 and face2 have equal lengths.
      object[] Params = {PrimitiveDataTypeSerializer.INTARRAY, edge, PrimitiveDataTypeSerializer.INTARRAY, face1, PrimitiveDataTypeSerializer.INTARRAY, face2};
      return (double[])(APIEngine.RunMethod(this, "edgeMaxFaceAngle", Params));
    }

    public double[][] edgeNormal(int edge, double[] s)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge, PrimitiveDataTypeSerializer.DOUBLEARRAY, s};
      return (double[][])(APIEngine.RunMethod(this, "edgeNormal", Params));
    }

    public double[] edgeParamRange(int edge)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge};
      // Only one INT pair is sent, since a parameter range needs no evaluation points.
      return (double[])(APIEngine.RunMethod(this, "edgeParamRange", Params));
    }

    public double[] edgeTorsion(int edge, double[] s)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge, PrimitiveDataTypeSerializer.DOUBLEARRAY, s};
      return (double[])(APIEngine.RunMethod(this, "edgeTorsion", Params));
    }

    public double[][] edgeX(int edge, double[] s)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge, PrimitiveDataTypeSerializer.DOUBLEARRAY, s};
      return (double[][])(APIEngine.RunMethod(this, "edgeX", Params));
    }

    public double[][][][] faceDDX(int face, double[][] param)
    {
      // A double[][] argument is tagged DOUBLEMATRIX rather than DOUBLEARRAY, so the marker must
      // match the rank of param.
      object[] Params = {PrimitiveDataTypeSerializer.INT, face, PrimitiveDataTypeSerializer.DOUBLEMATRIX, param};
      // The result is cast to a four-level jagged array, one rank deeper than the faceDX result,
      // and any other shape throws InvalidCastException.
      return (double[][][][])(APIEngine.RunMethod(this, "faceDDX", Params));
    }

    public double[][][] faceDX(int face, double[][] param)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, face, PrimitiveDataTypeSerializer.DOUBLEMATRIX, param};
      return (double[][][])(APIEngine.RunMethod(this, "faceDX", Params));
    }

    public double[][][] faceFF1(int face, double[][] param)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, face, PrimitiveDataTypeSerializer.DOUBLEMATRIX, param};
      return (double[][][])(APIEngine.RunMethod(this, "faceFF1", Params));
    }

    public double[][][] faceFF2(int face, double[][] param)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, face, PrimitiveDataTypeSerializer.DOUBLEMATRIX, param};
      return (double[][][])(APIEngine.RunMethod(this, "faceFF2", Params));
    }

    public double[] faceGaussCurvature(int face, double[][] param)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, face, PrimitiveDataTypeSerializer.DOUBLEMATRIX, param};
      // faceGaussCurvature and faceMeanCurvature send the same Params shape and differ only in the
      // method name string.
      return (double[])(APIEngine.RunMethod(this, "faceGaussCurvature", Params));
    }

    public double[] faceMeanCurvature(int face, double[][] param)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, face, PrimitiveDataTypeSerializer.DOUBLEMATRIX, param};
      return (double[])(APIEngine.RunMethod(this, "faceMeanCurvature", Params));
    }

    public double[][] faceNormal(int face, double[][] param)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, face, PrimitiveDataTypeSerializer.DOUBLEMATRIX, param};
      return (double[][])(APIEngine.RunMethod(this, "faceNormal", Params));
    }

    public double[] faceParamRange(int face)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, face};
      return (double[])(APIEngine.RunMethod(this, "faceParamRange", Params));
    }

    public double[][] faceX(int face, double[][] param)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, face, PrimitiveDataTypeSerializer.DOUBLEMATRIX, param};
      return (double[][])(APIEngine.RunMethod(this, "faceX", Params));
    }

    public int[][] getAdj(int fromDim, int toDim)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, fromDim, PrimitiveDataTypeSerializer.INT, toDim};
      // Both getAdj overloads send the method name "getAdj". This one sends two INT pairs and
      // casts to int[][], while the three-argument overload adds a fromIdx pair and casts to
      // int[].
      return (int[][])(APIEngine.RunMethod(this, "getAdj", Params));
    }

    public int[] getAdj(int fromDim, int toDim, int fromIdx)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, fromDim, PrimitiveDataTypeSerializer.INT, toDim, PrimitiveDataTypeSerializer.INT, fromIdx};
      // For getAdj(1, 2, 5), Params is {INT, 1, INT, 2, INT, 5}. The cast expects a single int[]
      // for that one index.
      return (int[])(APIEngine.RunMethod(this, "getAdj", Params));
    }

    public int[][] getAdjOrient(int fromDim, int toDim)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, fromDim, PrimitiveDataTypeSerializer.INT, toDim};
      return (int[][])(APIEngine.RunMethod(this, "getAdjOrient", Params));
    }

    public int[] getAdjOrient(int fromDim, int toDim, int fromIdx)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, fromDim, PrimitiveDataTypeSerializer.INT, toDim, PrimitiveDataTypeSerializer.INT, fromIdx};
      return (int[])(APIEngine.RunMethod(this, "getAdjOrient", Params));
    }

    public int[][] getAdjSparse(int fromDim, int toDim)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, fromDim, PrimitiveDataTypeSerializer.INT, toDim};
      // getAdjSparse sends the same two INT pairs as getAdj but casts its result to int[][] under
      // its own method name.
      return (int[][])(APIEngine.RunMethod(this, "getAdjSparse", Params));
    }

    public double[] getBoundingBox()
    {
      // Takes no arguments, so the two-argument RunMethod form is used and no Params array is
      // built.
      return (double[])(APIEngine.RunMethod(this, "getBoundingBox"));
    }

    public double[][] getEdge()
    {
      return (double[][])(APIEngine.RunMethod(this, "getEdge"));
    }

    public double[][] getFace()
    {
      return (double[][])(APIEngine.RunMethod(this, "getFace"));
    }

    public int getNBoundaries()
    {
      // Each count getter unboxes an int, so a null result throws rather than returning zero.
      return (int)(APIEngine.RunMethod(this, "getNBoundaries"));
    }

    public int getNDomains()
    {
      return (int)(APIEngine.RunMethod(this, "getNDomains"));
    }

    public int getNEdges()
    {
      return (int)(APIEngine.RunMethod(this, "getNEdges"));
    }

    public int getNFaces()
    {
      return (int)(APIEngine.RunMethod(this, "getNFaces"));
    }

    public int[] getNEntities()
    {
      // Returns a flat int[], unlike the scalar getN* counters above, so callers index into it
      // instead of receiving a single count.
      return (int[])(APIEngine.RunMethod(this, "getNEntities"));
    }

    public int[] getNEntitiesMesh()
    {
      return (int[])(APIEngine.RunMethod(this, "getNEntitiesMesh"));
    }

    public int getNVertices()
    {
      return (int)(APIEngine.RunMethod(this, "getNVertices"));
    }

    public double[][] getPEdge()
    {
      return (double[][])(APIEngine.RunMethod(this, "getPEdge"));
    }

    public double[][] getPVertex()
    {
      return (double[][])(APIEngine.RunMethod(this, "getPVertex"));
    }

    public double[] getSD()
    {
      return (double[])(APIEngine.RunMethod(this, "getSD"));
    }

    public int getSDim()
    {
      return (int)(APIEngine.RunMethod(this, "getSDim"));
    }

    public int[][] getStartEnd()
    {
      return (int[][])(APIEngine.RunMethod(this, "getStartEnd"));
    }

    public string getType()
    {
      // A reference cast, so null is returned unchanged.
      return (string)(APIEngine.RunMethod(this, "getType"));
    }

    public int[][] getUpDown()
    {
      return (int[][])(APIEngine.RunMethod(this, "getUpDown"));
    }

    public int[][] getUpDownExt()
    {
      return (int[][])(APIEngine.RunMethod(this, "getUpDownExt"));
    }

    public double[][] getVertex()
    {
      return (double[][])(APIEngine.RunMethod(this, "getVertex"));
    }

    public double[][] getVertexCoord()
    {
      return (double[][])(APIEngine.RunMethod(this, "getVertexCoord"));
    }

    public int[] getVertexDomain()
    {
      return (int[])(APIEngine.RunMethod(this, "getVertexDomain"));
    }

    public double[][] getVtx()
    {
      return (double[][])(APIEngine.RunMethod(this, "getVtx"));
    }

    public bool hasCadRep()
    {
      return (bool)(APIEngine.RunMethod(this, "hasCadRep"));
    }

    public bool exists()
    {
      // Like the other bool queries, this one unboxes, so a null result throws
      // NullReferenceException.
      return (bool)(APIEngine.RunMethod(this, "exists"));
    }

    public bool voidsAreLabeled()
    {
      return (bool)(APIEngine.RunMethod(this, "voidsAreLabeled"));
    }
    #endregion
  }
}
