/*
 * create sends the tag as one STRING pair and casts the engine's reply to OptFeature.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class OptFeatureListImpl : VelteLix.PropFeatureListImpl,OptFeatureList {

internal OptFeatureListImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.OptFeature create(string tag)
{
return (VelteLix.OptFeature )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag});
}

}

}
