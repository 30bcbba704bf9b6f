/*
 * Wraps a remote numerical feature. Each method packs its arguments into a flat array that
 * alternates PrimitiveDataTypeSerializer type markers with values, and passes it to
 * APIEngine.RunMethod together with a method name and this instance. The reply is then cast to the
 * declared C# type. Nothing is cached in this class, so every getter makes a fresh engine call.
 * Overloads share one method name string and differ only in the marker/value pairs they send.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class NumericalFeatureImpl : VelteLix.ResultBaseFeatureImpl,NumericalFeature {

/// <summary>
/// Internal, so only code in this assembly can create instances. Both IDs go unchanged to
/// ResultBaseFeatureImpl, and this class stores nothing else.
/// </summary>
internal NumericalFeatureImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public void setInterpolationCoordinates(double[][] @value)
{
// The jagged array is tagged DOUBLEMATRIX, a two-dimensional marker. No reply is read.
APIEngine.RunMethod(this, "setInterpolationCoordinates", new object[]{PrimitiveDataTypeSerializer.DOUBLEMATRIX, @value});
}
public void run()
{
APIEngine.RunMethod(this, "run", new object[]{});
}
public double[][] getReal()
{
return (double[][] )APIEngine.RunMethod(this,"getReal", new object[]{});
}
public double[][] getReal(bool columnwise)
{
return (double[][] )APIEngine.RunMethod(this,"getReal", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, columnwise});
}
public double[][] getReal(int outersolnum)
{
return (double[][] )APIEngine.RunMethod(this,"getReal", new object[]{PrimitiveDataTypeSerializer.INT, outersolnum});
}
/// <summary>
/// Sends four entries in order: BOOLEAN, columnwise, INT, outersolnum. The array order must match
/// this parameter order.
/// </summary>
public double[][] getReal(bool columnwise, int outersolnum)
{
return (double[][] )APIEngine.RunMethod(this,"getReal", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, columnwise, PrimitiveDataTypeSerializer.INT, outersolnum});
}
public double[][] getImag()
{
return (double[][] )APIEngine.RunMethod(this,"getImag", new object[]{});
}
public double[][] getImag(int outersolnum)
{
return (double[][] )APIEngine.RunMethod(this,"getImag", new object[]{PrimitiveDataTypeSerializer.INT, outersolnum});
}
/// <summary>
/// This getImag overload takes allocate before columnwise, which the getReal overloads do not have.
/// Both flags go as BOOLEAN pairs in that order.
/// </summary>
public double[][] getImag(bool allocate, bool columnwise)
{
return (double[][] )APIEngine.RunMethod(this,"getImag", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, allocate, PrimitiveDataTypeSerializer.BOOLEAN, columnwise});
}
public double[][] getImag(bool allocate, bool columnwise, int outersolnum)
{
return (double[][] )APIEngine.RunMethod(this,"getImag", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, allocate, PrimitiveDataTypeSerializer.BOOLEAN, columnwise, PrimitiveDataTypeSerializer.INT, outersolnum});
}
public int getNData()
{
// The cast unboxes the reply. A reply that is not a boxed int throws instead of being converted,
// and the same holds for the bool casts in isComplex.
return (int)APIEngine.RunMethod(this,"getNData", new object[]{});
}
public int getNData(int outersolnum)
{
return (int)APIEngine.RunMethod(this,"getNData", new object[]{PrimitiveDataTypeSerializer.INT, outersolnum});
}
public bool isComplex()
{
return (bool)APIEngine.RunMethod(this,"isComplex", new object[]{});
}
public bool isComplex(int outersolnum)
{
return (bool)APIEngine.RunMethod(this,"isComplex", new object[]{PrimitiveDataTypeSerializer.INT, outersolnum});
}
public double[][] getCoordinates()
{
return (double[][] )APIEngine.RunMethod(this,"getCoordinates", new object[]{});
}
public int[][] getElements()
{
return (int[][] )APIEngine.RunMethod(this,"getElements", new object[]{});
}
public int[] getVertexElements()
{
return (int[] )APIEngine.RunMethod(this,"getVertexElements", new object[]{});
}
/// <summary>
/// getData() returns one more array level than getData(int), which sends a single expressionIndex
/// and gets back a double[][]. getImagData follows the same pattern.
/// </summary>
public double[][][] getData()
{
return (double[][][] )APIEngine.RunMethod(this,"getData", new object[]{});
}
public double[][] getData(int expressionIndex)
{
return (double[][] )APIEngine.RunMethod(this,"getData", new object[]{PrimitiveDataTypeSerializer.INT, expressionIndex});
}
public double[][][] getImagData()
{
return (double[][][] )APIEngine.RunMethod(this,"getImagData", new object[]{});
}
public double[][] getImagData(int expressionIndex)
{
return (double[][] )APIEngine.RunMethod(this,"getImagData", new object[]{PrimitiveDataTypeSerializer.INT, expressionIndex});
}
/// <summary>
/// setResult and appendResult both send no arguments and read no reply, so any effect they have
/// happens on the engine side.
/// </summary>
public void setResult()
{
APIEngine.RunMethod(this, "setResult", new object[]{});
}
public void appendResult()
{
APIEngine.RunMethod(this, "appendResult", new object[]{});
}

}

}
