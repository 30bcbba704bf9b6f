/*
 * Gives access to five feature groups of a remote sequence. objective, gconstr, bound and scale
 * return OptFeature lists, and constr returns a ConstrList. Each group has a no-argument overload
 * that returns the whole list and a string overload that sends a tag and returns one entry. All
 * calls go through APIEngine.RunMethod.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class OptSequenceImpl : VelteLix.ModelEntityImpl,OptSequence {

internal OptSequenceImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.OptFeatureList objective()
{
return (VelteLix.OptFeatureList )APIEngine.RunMethod(this,"objective", new object[]{});
}
public VelteLix.OptFeature objective(string tag)
{
return (VelteLix.OptFeature )APIEngine.RunMethod(this,"objective", new object[]{PrimitiveDataTypeSerializer.STRING, tag});
}
/// <summary>
/// constr is the only group typed Constr/ConstrList instead of OptFeature, so code that handles the
/// other four groups alike cannot treat this one the same way.
/// </summary>
public VelteLix.Constr constr(string tag)
{
return (VelteLix.Constr )APIEngine.RunMethod(this,"constr", new object[]{PrimitiveDataTypeSerializer.STRING, tag});
}
public VelteLix.ConstrList constr()
{
return (VelteLix.ConstrList )APIEngine.RunMethod(this,"constr", new object[]{});
}
public VelteLix.OptFeatureList gconstr()
{
return (VelteLix.OptFeatureList )APIEngine.RunMethod(this,"gconstr", new object[]{});
}
public VelteLix.OptFeature gconstr(string tag)
{
return (VelteLix.OptFeature )APIEngine.RunMethod(this,"gconstr", new object[]{PrimitiveDataTypeSerializer.STRING, tag});
}
public VelteLix.OptFeatureList bound()
{
return (VelteLix.OptFeatureList )APIEngine.RunMethod(this,"bound", new object[]{});
}
public VelteLix.OptFeature bound(string tag)
{
return (VelteLix.OptFeature )APIEngine.RunMethod(this,"bound", new object[]{PrimitiveDataTypeSerializer.STRING, tag});
}
public VelteLix.OptFeatureList scale()
{
return (VelteLix.OptFeatureList )APIEngine.RunMethod(this,"scale", new object[]{});
}
public VelteLix.OptFeature scale(string tag)
{
return (VelteLix.OptFeature )APIEngine.RunMethod(this,"scale", new object[]{PrimitiveDataTypeSerializer.STRING, tag});
}

}

}
