/*
 * Proxy for a model group, with a parameter name that can be read or written and a type query,
 * each forwarded to APIEngine.RunMethod.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
public class GroupImpl : ModelEntityImpl, Group {

   internal GroupImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

   // "paramName() : string"
   public string paramName()
   {
    return (string) APIEngine.RunMethod(this, "paramName");

   }

   // "paramName( string ) : VelteLix.Group"
   public Group paramName(string name )
   {
    // The write form sends the name as a String pair and returns the reply cast to Group, while
    // the read form above sends no pairs.
    return (Group) APIEngine.RunMethod(this, "paramName", APIBaseType.String, name);

   }

   // "type() : string"
   public string type()
   {
    return (string) APIEngine.RunMethod(this, "type");


   }
}
}
