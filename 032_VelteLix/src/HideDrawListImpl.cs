/*
 * List of hide-draw entries that adds one create call, which sends the name as a String pair and
 * casts the reply to HideDraw.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
public class HideDrawListImpl : ModelEntityListImpl<HideDraw>, HideDrawList {

   internal HideDrawListImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

   // "create( string ) : VelteLix.HideDraw"
   public HideDraw create(string name )
   {
    return (HideDraw) APIEngine.RunMethod(this, "create", APIBaseType.String, name);


   }
}
}
