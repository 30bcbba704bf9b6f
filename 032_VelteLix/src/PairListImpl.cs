/*
 * Creates and reorders pairs in a remote list. Both create overloads send tag, type and geom as
 * STRING pairs, and one of them adds dim as an INT. move sends a tag with its newPosition.
 */
using VelteLix.Engine;


namespace VelteLix
{
public class PairListImpl : VelteLix.ModelEntityListImpl<VelteLix.Pair>,PairList {

internal PairListImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.Pair create(string tag, string type, string geom)
{
return (VelteLix.Pair )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, type, PrimitiveDataTypeSerializer.STRING, geom});
}
public VelteLix.Pair create(string tag, string type, string geom, int dim)
{
// Only this overload sends dim. The three-argument create leaves it out completely instead of
// sending a default value.
return (VelteLix.Pair )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, type, PrimitiveDataTypeSerializer.STRING, geom, PrimitiveDataTypeSerializer.INT, dim});
}
public void move(string tag, int newPosition)
{
APIEngine.RunMethod(this, "move", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition});
}

}

}
