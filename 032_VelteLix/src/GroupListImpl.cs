/*
 * Adds creation and reordering calls to the generic list of groups and forwards both to the
 * engine.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
public class GroupListImpl : ModelEntityListImpl<Group>, GroupList {

   internal GroupListImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

   // "create( string, string ) : VelteLix.Group"
   public Group create(string tag, string type )
   {
    return (Group) APIEngine.RunMethod(this, "create", APIBaseType.String, tag, APIBaseType.String, type);

   }
   // "move( string, int ) : void"
   public void move(string tag, int newPosition )
   {
    // The tag and new position go as String and Integer pairs; the reply is discarded, so this
    // call returns nothing about the result.
    APIEngine.RunMethod(this, "move", APIBaseType.String, tag, APIBaseType.Integer, newPosition);


   }


}
}
