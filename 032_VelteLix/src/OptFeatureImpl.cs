/*
 * Wraps a remote feature with five string settings: constr, lbound, ubound, comp and scale. Each
 * has a setter that sends one STRING pair and a getter that sends none, and both are forwarded by
 * name to APIEngine.RunMethod.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class OptFeatureImpl : VelteLix.PropFeatureImpl,OptFeature {

internal OptFeatureImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
/// <summary>
/// Setters return void, so unlike Ode and Pair they cannot be chained. Expression strings are
/// passed on without any check here.
/// </summary>
public void constr(string constrExpr)
{
APIEngine.RunMethod(this, "constr", new object[]{PrimitiveDataTypeSerializer.STRING, constrExpr});
}
public void lbound(string boundExpr)
{
APIEngine.RunMethod(this, "lbound", new object[]{PrimitiveDataTypeSerializer.STRING, boundExpr});
}
public void ubound(string boundExpr)
{
APIEngine.RunMethod(this, "ubound", new object[]{PrimitiveDataTypeSerializer.STRING, boundExpr});
}
public void comp(string compName)
{
APIEngine.RunMethod(this, "comp", new object[]{PrimitiveDataTypeSerializer.STRING, compName});
}
public void scale(string scaleExpr)
{
APIEngine.RunMethod(this, "scale", new object[]{PrimitiveDataTypeSerializer.STRING, scaleExpr});
}
/// <summary>
/// Getters cast the reply to string, so a null reply comes back as null instead of throwing.
/// </summary>
public string constr()
{
return (string)APIEngine.RunMethod(this,"constr", new object[]{});
}
public string lbound()
{
return (string)APIEngine.RunMethod(this,"lbound", new object[]{});
}
public string ubound()
{
return (string)APIEngine.RunMethod(this,"ubound", new object[]{});
}
public string comp()
{
return (string)APIEngine.RunMethod(this,"comp", new object[]{});
}
public string scale()
{
return (string)APIEngine.RunMethod(this,"scale", new object[]{});
}

}

}
