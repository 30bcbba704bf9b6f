using VelteLix.PhysicsPkg;
using VelteLix.Engine;


namespace VelteLix
{
public class PhysicsListImpl : VelteLix.ModelEntityListImpl<VelteLix.PhysicsPkg.Physics>,PhysicsList {

internal PhysicsListImpl(int ModelID, int ObjectID):base(ModelID, ObjectID)
{ 
}
public VelteLix.PhysicsPkg.Physics create(string tag, string physIntID)
{
return (VelteLix.PhysicsPkg.Physics )APIEngine.RunMethod(this,"create", new object[]{0, tag, 0, physIntID});
}
public VelteLix.PhysicsPkg.Physics create(string tag, string physIntID, string geom)
{
return (VelteLix.PhysicsPkg.Physics )APIEngine.RunMethod(this,"create", new object[]{0, tag, 0, physIntID, 0, geom});
}
public VelteLix.PhysicsPkg.Physics create(string tag, string physIntID, string geom, string[] defaultFieldNames)
{
return (VelteLix.PhysicsPkg.Physics )APIEngine.RunMethod(this,"create", new object[]{0, tag, 0, physIntID, 0, geom, 1, defaultFieldNames});
}
public VelteLix.PhysicsPkg.Physics create(string tag, string physIntID, string geom, string[][] defaultFieldNames)
{
return (VelteLix.PhysicsPkg.Physics )APIEngine.RunMethod(this,"create", new object[]{0, tag, 0, physIntID, 0, geom, 2, defaultFieldNames});
}
public void move(string tag, int newPosition)
{
APIEngine.RunMethod(this, "move", new object[]{0, tag, 5, newPosition});
}

}

}
