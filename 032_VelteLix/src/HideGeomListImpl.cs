/*
 * List of hidden-geometry entries that adds a create call, which forwards one tag and casts the
 * reply to HideGeom.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
public class HideGeomListImpl : ModelEntityListImpl<HideGeom>, HideGeomList {

   internal HideGeomListImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

   // "create( string ) : VelteLix.HideGeom"
   public HideGeom create(string tag )
   {
    return (HideGeom) APIEngine.RunMethod(this, "create", APIBaseType.String, tag);


   }
}
}
