/*
 * Wraps a remote pair that has a source and a destination. Most settings are getter/setter
 * overloads sharing one engine name, and each setter returns a Pair so calls can be chained.
 * opName, mphOpName and gapName each send the src2dst flag as one BOOLEAN pair, and source() and
 * destination() return LocalSelection objects. Every call goes through APIEngine.RunMethod with
 * marker/value pairs, and no state is kept here.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class PairImpl : VelteLix.ModelEntityImpl,Pair {

internal PairImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.Pair type(string type)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"type", new object[]{PrimitiveDataTypeSerializer.STRING, type});
}
public string type()
{
return (string)APIEngine.RunMethod(this,"type", new object[]{});
}
public VelteLix.Pair pairName(string name)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"pairName", new object[]{PrimitiveDataTypeSerializer.STRING, name});
}
public string pairName()
{
return (string)APIEngine.RunMethod(this,"pairName", new object[]{});
}
public VelteLix.Pair srcFrame(string frame)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"srcFrame", new object[]{PrimitiveDataTypeSerializer.STRING, frame});
}
public string srcFrame()
{
return (string)APIEngine.RunMethod(this,"srcFrame", new object[]{});
}
public VelteLix.Pair dstFrame(string frame)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"dstFrame", new object[]{PrimitiveDataTypeSerializer.STRING, frame});
}
public string dstFrame()
{
return (string)APIEngine.RunMethod(this,"dstFrame", new object[]{});
}
public VelteLix.Pair searchMethod(string method)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"searchMethod", new object[]{PrimitiveDataTypeSerializer.STRING, method});
}
public string searchMethod()
{
return (string)APIEngine.RunMethod(this,"searchMethod", new object[]{});
}
/// <summary>
/// manualDist is typed bool, while searchDist and searchTol are strings. Distances and tolerances
/// therefore travel as text and are interpreted by the engine, not here.
/// </summary>
public VelteLix.Pair manualDist(bool manual)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"manualDist", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, manual});
}
public bool manualDist()
{
return (bool)APIEngine.RunMethod(this,"manualDist", new object[]{});
}
public VelteLix.Pair searchDist(string dist)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"searchDist", new object[]{PrimitiveDataTypeSerializer.STRING, dist});
}
public string searchDist()
{
return (string)APIEngine.RunMethod(this,"searchDist", new object[]{});
}
public VelteLix.Pair searchTol(string tol)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"searchTol", new object[]{PrimitiveDataTypeSerializer.STRING, tol});
}
public string searchTol()
{
return (string)APIEngine.RunMethod(this,"searchTol", new object[]{});
}
/// <summary>
/// swap sends no arguments and returns a Pair, so it can sit inside a chain. Whatever it changes is
/// decided by the engine, so values read earlier through srcFrame or dstFrame are not updated on
/// this side.
/// </summary>
public VelteLix.Pair swap()
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"swap", new object[]{});
}
public string opName(bool src2dst)
{
return (string)APIEngine.RunMethod(this,"opName", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, src2dst});
}
public string mphOpName(bool src2dst)
{
return (string)APIEngine.RunMethod(this,"mphOpName", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, src2dst});
}
public string gapName(bool src2dst)
{
return (string)APIEngine.RunMethod(this,"gapName", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, src2dst});
}
/// <summary>
/// hasAutoSelection has no setter. manualSelection(bool) is the writable flag that sits beside it.
/// </summary>
public bool hasAutoSelection()
{
return (bool)APIEngine.RunMethod(this,"hasAutoSelection", new object[]{});
}
public VelteLix.Pair manualSelection(bool manualSelection)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"manualSelection", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, manualSelection});
}
public bool manualSelection()
{
return (bool)APIEngine.RunMethod(this,"manualSelection", new object[]{});
}
public string inContactName()
{
return (string)APIEngine.RunMethod(this,"inContactName", new object[]{});
}
/// <summary>
/// Each call makes a fresh round trip and casts the reply to LocalSelection. Nothing is cached, so
/// repeated calls return whatever the engine sends each time.
/// </summary>
public VelteLix.LocalSelection source()
{
return (VelteLix.LocalSelection )APIEngine.RunMethod(this,"source", new object[]{});
}
public VelteLix.LocalSelection destination()
{
return (VelteLix.LocalSelection )APIEngine.RunMethod(this,"destination", new object[]{});
}

}

}
