/*
 * Wraps a remote probe feature with nested probe features. feature() and feature(tag) read the
 * child list or one child, and create sends tag and oper and returns a ProbeFeature. featureInfo
 * returns PhysicsPkg info objects, genResult sends a solution name, and selection returns a
 * LocalSelection by name. All of these go through APIEngine.RunMethod.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class ProbeFeatureImpl : VelteLix.PropFeatureImpl,ProbeFeature {

internal ProbeFeatureImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.ProbeFeatureList feature()
{
return (VelteLix.ProbeFeatureList )APIEngine.RunMethod(this,"feature", new object[]{});
}
public VelteLix.ProbeFeature feature(string tag)
{
return (VelteLix.ProbeFeature )APIEngine.RunMethod(this,"feature", new object[]{PrimitiveDataTypeSerializer.STRING, tag});
}
/// <summary>
/// solution goes as one STRING pair. The call returns void, so the caller gets no handle to
/// anything it produces.
/// </summary>
public void genResult(string solution)
{
APIEngine.RunMethod(this, "genResult", new object[]{PrimitiveDataTypeSerializer.STRING, solution});
}
public VelteLix.LocalSelection selection(string name)
{
return (VelteLix.LocalSelection )APIEngine.RunMethod(this,"selection", new object[]{PrimitiveDataTypeSerializer.STRING, name});
}
public VelteLix.ProbeFeature create(string tag, string oper)
{
return (VelteLix.ProbeFeature )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper});
}
public VelteLix.PhysicsPkg.FeatureInfoList featureInfo()
{
return (VelteLix.PhysicsPkg.FeatureInfoList )APIEngine.RunMethod(this,"featureInfo", new object[]{});
}
public PhysicsPkg.FeatureInfo featureInfo(string tag)
{
return (PhysicsPkg.FeatureInfo )APIEngine.RunMethod(this,"featureInfo", new object[]{PrimitiveDataTypeSerializer.STRING, tag});
}

}

}
