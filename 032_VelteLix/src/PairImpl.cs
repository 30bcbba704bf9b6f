using VelteLix.Engine;


namespace VelteLix
{
public class PairImpl : VelteLix.ModelEntityImpl,Pair {

internal PairImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.Pair type(string type)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"type", new object[]{0, type});
}
public string type()
{
return (string)APIEngine.RunMethod(this,"type", new object[]{});
}
public VelteLix.Pair pairName(string name)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"pairName", new object[]{0, name});
}
public string pairName()
{
return (string)APIEngine.RunMethod(this,"pairName", new object[]{});
}
public VelteLix.Pair srcFrame(string frame)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"srcFrame", new object[]{0, frame});
}
public string srcFrame()
{
return (string)APIEngine.RunMethod(this,"srcFrame", new object[]{});
}
public VelteLix.Pair dstFrame(string frame)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"dstFrame", new object[]{0, frame});
}
public string dstFrame()
{
return (string)APIEngine.RunMethod(this,"dstFrame", new object[]{});
}
public VelteLix.Pair searchMethod(string method)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"searchMethod", new object[]{0, method});
}
public string searchMethod()
{
return (string)APIEngine.RunMethod(this,"searchMethod", new object[]{});
}
public VelteLix.Pair manualDist(bool manual)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"manualDist", new object[]{3, manual});
}
public bool manualDist()
{
return (bool)APIEngine.RunMethod(this,"manualDist", new object[]{});
}
public VelteLix.Pair searchDist(string dist)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"searchDist", new object[]{0, dist});
}
public string searchDist()
{
return (string)APIEngine.RunMethod(this,"searchDist", new object[]{});
}
public VelteLix.Pair searchTol(string tol)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"searchTol", new object[]{0, tol});
}
public string searchTol()
{
return (string)APIEngine.RunMethod(this,"searchTol", new object[]{});
}
public VelteLix.Pair swap()
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"swap", new object[]{});
}
public string opName(bool src2dst)
{
return (string)APIEngine.RunMethod(this,"opName", new object[]{3, src2dst});
}
public string mphOpName(bool src2dst)
{
return (string)APIEngine.RunMethod(this,"mphOpName", new object[]{3, src2dst});
}
public string gapName(bool src2dst)
{
return (string)APIEngine.RunMethod(this,"gapName", new object[]{3, src2dst});
}
public bool hasAutoSelection()
{
return (bool)APIEngine.RunMethod(this,"hasAutoSelection", new object[]{});
}
public VelteLix.Pair manualSelection(bool manualSelection)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"manualSelection", new object[]{3, manualSelection});
}
public bool manualSelection()
{
return (bool)APIEngine.RunMethod(this,"manualSelection", new object[]{});
}
public string inContactName()
{
return (string)APIEngine.RunMethod(this,"inContactName", new object[]{});
}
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
