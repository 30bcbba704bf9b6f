/*
 * Reports measured quantities of a model entity, namely entity counts, volume values and vertex
 * coordinate or distance arrays, and gives access to its selection. Each getter passes only a
 * method name to APIEngine.RunMethod and casts the result. Its members match GeomMeasureImpl
 * except that selection() returns LocalSelection here.
 */
using VelteLix.Engine;
using VelteLix.Util;

namespace VelteLix
{
  public class GeomMeasureFinalImpl : ModelEntityImpl, GeomMeasureFinal
  {
    #region Constructors

    internal GeomMeasureFinalImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }

    #endregion

    #region GeomMeasureFinal Members

    public int[] getNEntities()
    {
      return (int[])(APIEngine.RunMethod(this, "getNEntities"));
    }

    public LocalSelection selection()
    {
      // The cast targets LocalSelection, so a result of another selection type throws
      // InvalidCastException.
      return (LocalSelection)(APIEngine.RunMethod(this, "selection"));
    }

    public double getVolume()
    {
      // The double is unboxed, so a null result throws and is not read as 0.0.
      return (double)(APIEngine.RunMethod(this, "getVolume"));
    }

    public double getBoundaryVolume()
    {
      return (double)(APIEngine.RunMethod(this, "getBoundaryVolume"));
    }

    public double[] getVtxCoord()
    {
      // Returns a flat double[], so several coordinates arrive in a single array rather than one
      // array per vertex.
      return (double[])(APIEngine.RunMethod(this, "getVtxCoord"));
    }

    public double[] getVtxDistance()
    {
      return (double[])(APIEngine.RunMethod(this, "getVtxDistance"));
    }
    #endregion
  }
}
