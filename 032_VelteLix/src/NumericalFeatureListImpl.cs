/*
 * Forwards run, create and move on a remote list of numerical features to APIEngine.RunMethod,
 * with STRING and INT marker pairs. create casts the reply to NumericalFeature.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class NumericalFeatureListImpl : VelteLix.PropFeatureListImpl,NumericalFeatureList {

internal NumericalFeatureListImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public void run()
{
APIEngine.RunMethod(this, "run", new object[]{});
}
public VelteLix.NumericalFeature create(string tag, string oper)
{
return (VelteLix.NumericalFeature )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper});
}
public void move(string tag, int newPosition)
{
APIEngine.RunMethod(this, "move", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition});
}

}

}
