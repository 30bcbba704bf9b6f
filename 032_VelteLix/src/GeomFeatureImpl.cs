/*
 * Adds feature-level operations on top of GeomMeshFeatureImpl: navigation to related objects,
 * selections and problem lists, vertex and edge edits addressed by integer index, and table
 * updates. Every method builds a Params array of alternating type markers and values, hands it
 * with a method name to APIEngine.RunMethod, and casts the result to the declared return type. No
 * state is kept in this class, so the methods can be called in any order the remote side accepts.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
  public class GeomFeatureImpl : GeomMeshFeatureImpl, GeomFeature
  {
    #region Constructors

    internal GeomFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

    #endregion

    #region GeomFeature Members

    public GeomObjectGroupSelection detail()
    {
      return (GeomObjectGroupSelection)(APIEngine.RunMethod(this, "detail"));
    }

    public GeomFeature find()
    {
      // Takes no arguments and returns the cast result, which may be a different GeomFeature
      // instance than this one.
      return (GeomFeature)(APIEngine.RunMethod(this, "find"));
    }

    public GeomSequence geom()
    {
      return (GeomSequence)(APIEngine.RunMethod(this, "geom"));
    }

    public string[] objectNames()
    {
      return (string[])(APIEngine.RunMethod(this, "objectNames"));
    }

    public GeomProblemFeatureList problem()
    {
      return (GeomProblemFeatureList)(APIEngine.RunMethod(this, "problem"));
    }

    /// <summary>
    /// This overload shares the name "problem" with the parameterless one and differs only in
    /// sending Params, so RunMethod receives the same method name with one STRING pair instead of
    /// none.
    /// </summary>
    public GeomProblemFeature problem(string fTag)
    {
      object[] Params = {PrimitiveDataTypeSerializer.STRING, fTag};
      return (GeomProblemFeature)(APIEngine.RunMethod(this, "problem", Params));
    }

    public GeomObjectSelection selection(string name)
    {
      // This overload takes a name, while GeomExportImpl.selection() takes none; both send the
      // method name "selection".
      object[] Params = {PrimitiveDataTypeSerializer.STRING, name};
      return (GeomObjectSelection)(APIEngine.RunMethod(this, "selection", Params));
    }

    public string[] outputSelection()
    {
      return (string[])(APIEngine.RunMethod(this, "outputSelection"));
    }

    public int vertexNew()
    {
      // The cast is an unboxing conversion, so a null result throws NullReferenceException and a
      // boxed value of another numeric type throws InvalidCastException.
      return (int)(APIEngine.RunMethod(this, "vertexNew"));
    }

    public void vertexDelete(int vertex)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, vertex};
      // For vertexDelete(4), Params is {INT, 4}. The vertex index is passed through unchecked, so
      // any range rule lives behind RunMethod.
      APIEngine.RunMethod(this, "vertexDelete", Params);
    }

    public void vertexSnap(int vertex)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, vertex};
      APIEngine.RunMethod(this, "vertexSnap", Params);
    }

    public void startVertexDisconnect(int edge)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge};
      // startVertexDisconnect and endVertexDisconnect build identical Params and differ only in
      // the method name string.
      APIEngine.RunMethod(this, "startVertexDisconnect", Params);
    }

    public void endVertexDisconnect(int edge)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge};
      APIEngine.RunMethod(this, "endVertexDisconnect", Params);
    }

    public int edgeNew()
    {
      return (int)(APIEngine.RunMethod(this, "edgeNew"));
    }

    public void edgeDelete(int edge)
    {
      object[] Params = {PrimitiveDataTypeSerializer.INT, edge};
      APIEngine.RunMethod(this, "edgeDelete", Params);
    }

    public void importToTable()
    {
      APIEngine.RunMethod(this, "importToTable");
    }

    public void updateCadParamTable(bool addParameters, bool overwriteValues)
    {
      // The two BOOLEAN pairs give a four-element array, and positional order matters. For
      // example, updateCadParamTable(true, false) sends {BOOLEAN, true, BOOLEAN, false}, and
      // swapping the arguments swaps their meaning.
      object[] Params = {PrimitiveDataTypeSerializer.BOOLEAN, addParameters, PrimitiveDataTypeSerializer.BOOLEAN, overwriteValues};
      APIEngine.RunMethod(this, "updateCadParamTable", Params);
    }


    #endregion
  }
}
