using VelteLix.Engine;


namespace VelteLix
{
public class PairListImpl : VelteLix.ModelEntityListImpl<VelteLix.Pair>,PairList {

internal PairListImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.Pair create(string tag, string type, string geom)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"create", new object[]{0, tag, 0, type, 0, geom});
}
public VelteLix.Pair create(string tag, string type, string geom, int dim)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"create", new object[]{0, tag, 0, type, 0, geom, 5, dim});
}
public void move(string tag, int newPosition)
{
APIEngine.RunMethod(this, "move", new object[]{0, tag, 5, newPosition});
}

}

}
