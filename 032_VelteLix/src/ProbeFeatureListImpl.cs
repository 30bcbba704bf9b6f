/*
 * Forwards create(tag, oper) and move(tag, newPosition) on a remote list of probe features to
 * APIEngine.RunMethod as typed marker/value pairs.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class ProbeFeatureListImpl : VelteLix.PropFeatureListImpl,ProbeFeatureList {

internal ProbeFeatureListImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.ProbeFeature create(string tag, string oper)
{
return (VelteLix.ProbeFeature )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper});
}
public void move(string tag, int newPosition)
{
APIEngine.RunMethod(this, "move", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition});
}

}

}
