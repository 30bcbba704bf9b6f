using VelteLix.Engine;


namespace VelteLix
{
public class OdeImpl : VelteLix.ModelEntityImpl,Ode {

internal OdeImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.Ode state(string[] statelist)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"state", new object[]{1, statelist});
}
public VelteLix.Ode state(int pos, string state)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"state", new object[]{5, pos, 0, state});
}
public VelteLix.Ode ode(string state, string equation)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"ode", new object[]{0, state, 0, equation});
}
public VelteLix.Ode descr(string state, string descr)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"descr", new object[]{0, state, 0, descr});
}
public VelteLix.Ode weak(string[] wlist)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"weak", new object[]{1, wlist});
}
public VelteLix.Ode valueType(string valueType)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"valueType", new object[]{0, valueType});
}
public VelteLix.Ode weak(int pos, string wexpr)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"weak", new object[]{5, pos, 0, wexpr});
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
return (string)APIEngine.RunMethod(this,"descr", new object[]{0, state});
}
public string ode(string state)
{
return (string)APIEngine.RunMethod(this,"ode", new object[]{0, state});
}
public string type()
{
return (string)APIEngine.RunMethod(this,"type", new object[]{});
}
public VelteLix.Ode type(string type)
{
return (VelteLix.Ode )APIEngine.RunMethod(this,"type", new object[]{0, type});
}

}

}
