/*
 * Wraps a remote report feature with nested report features. feature() and feature(tag) read them,
 * create sends tag and type and returns a ReportFeature, and run calls the engine method run with
 * no arguments.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class ReportFeatureImpl : VelteLix.ResultBaseFeatureImpl,ReportFeature {

internal ReportFeatureImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.ReportFeatureList feature()
{
return (VelteLix.ReportFeatureList )APIEngine.RunMethod(this,"feature", new object[]{});
}
public VelteLix.ReportFeature feature(string tag)
{
return (VelteLix.ReportFeature )APIEngine.RunMethod(this,"feature", new object[]{PrimitiveDataTypeSerializer.STRING, tag});
}
public void run()
{
APIEngine.RunMethod(this, "run", new object[]{});
}
public VelteLix.ReportFeature create(string tag, string type)
{
return (VelteLix.ReportFeature )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, type});
}

}

}
