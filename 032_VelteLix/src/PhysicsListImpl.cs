/*
 * Creates and reorders physics entries in a remote list. The create overloads add arguments step
 * by step: tag and physIntID, then geom, then defaultFieldNames as either a flat STRINGARRAY or a
 * jagged STRINGMATRIX. Each overload forwards its marker/value pairs to APIEngine.RunMethod and
 * casts the reply to Physics.
 */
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
return (VelteLix.PhysicsPkg.Physics )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, physIntID});
}
public VelteLix.PhysicsPkg.Physics create(string tag, string physIntID, string geom)
{
return (VelteLix.PhysicsPkg.Physics )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, physIntID, PrimitiveDataTypeSerializer.STRING, geom});
}
/// <summary>
/// The compiler chooses between this overload and the string[][] one from the argument's static
/// type. A bare null literal would be ambiguous between them, so a typed null is needed.
/// </summary>
public VelteLix.PhysicsPkg.Physics create(string tag, string physIntID, string geom, string[] defaultFieldNames)
{
return (VelteLix.PhysicsPkg.Physics )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, physIntID, PrimitiveDataTypeSerializer.STRING, geom, PrimitiveDataTypeSerializer.STRINGARRAY, defaultFieldNames});
}
public VelteLix.PhysicsPkg.Physics create(string tag, string physIntID, string geom, string[][] defaultFieldNames)
{
return (VelteLix.PhysicsPkg.Physics )APIEngine.RunMethod(this,"create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, physIntID, PrimitiveDataTypeSerializer.STRING, geom, PrimitiveDataTypeSerializer.STRINGMATRIX, defaultFieldNames});
}
/// <summary>
/// newPosition is sent as an INT pair together with the tag, and no range check is done on this
/// side.
/// </summary>
public void move(string tag, int newPosition)
{
APIEngine.RunMethod(this, "move", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition});
}

}

}
