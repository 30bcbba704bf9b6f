/*
 * Wraps a remote Ode entity through pairs of overloads that share one name. The overload that
 * takes values sends them and returns an Ode, so setter calls can be chained. The other overload
 * returns the current value, taking only a state name where the value is kept per state. Each call
 * is a separate APIEngine.RunMethod round trip, and nothing is cached here.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class OdeImpl : VelteLix.ModelEntityImpl,Ode {

internal OdeImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
/// <summary>
/// Sends the whole list as one STRINGARRAY. state(int, string) instead sends a single pos and state
/// name as an INT/STRING pair.
/// </summary>
public VelteLix.Ode state(string[] statelist)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"state", new object[]{PrimitiveDataTypeSerializer.STRINGARRAY, statelist});
}
public VelteLix.Ode state(int pos, string state)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"state", new object[]{PrimitiveDataTypeSerializer.INT, pos, PrimitiveDataTypeSerializer.STRING, state});
}
public VelteLix.Ode ode(string state, string equation)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"ode", new object[]{PrimitiveDataTypeSerializer.STRING, state, PrimitiveDataTypeSerializer.STRING, equation});
}
/// <summary>
/// descr and ode store their text per state name, so the getters descr(string) and ode(string) also
/// need that name. weak(), valueType() and type() take no arguments.
/// </summary>
public VelteLix.Ode descr(string state, string descr)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"descr", new object[]{PrimitiveDataTypeSerializer.STRING, state, PrimitiveDataTypeSerializer.STRING, descr});
}
public VelteLix.Ode weak(string[] wlist)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"weak", new object[]{PrimitiveDataTypeSerializer.STRINGARRAY, wlist});
}
public VelteLix.Ode valueType(string valueType)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"valueType", new object[]{PrimitiveDataTypeSerializer.STRING, valueType});
}
/// <summary>
/// weak(int, string) and weak(string[]) share the engine name weak. The C# overloads differ only in
/// whether they send INT/STRING or STRINGARRAY markers.
/// </summary>
public VelteLix.Ode weak(int pos, string wexpr)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"weak", new object[]{PrimitiveDataTypeSerializer.INT, pos, PrimitiveDataTypeSerializer.STRING, wexpr});
}
public string[] weak()
{
return (string[] )APIEngine.RunMethod(this,"weak", new object[]{});
}
public string valueType()
{
return (string)APIEngine.RunMethod(this,"valueType", new object[]{});
}
public string[] state()
{
return (string[] )APIEngine.RunMethod(this,"state", new object[]{});
}
public string descr(string state)
{
return (string)APIEngine.RunMethod(this,"descr", new object[]{PrimitiveDataTypeSerializer.STRING, state});
}
public string ode(string state)
{
return (string)APIEngine.RunMethod(this,"ode", new object[]{PrimitiveDataTypeSerializer.STRING, state});
}
public string type()
{
return (string)APIEngine.RunMethod(this,"type", new object[]{});
}
public VelteLix.Ode type(string type)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"type", new object[]{PrimitiveDataTypeSerializer.STRING, type});
}

}

}
