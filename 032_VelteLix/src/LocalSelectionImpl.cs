/*
 * Adds a named getter and setter to SelectionImpl; HideGeomImpl derives from this class.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
public class LocalSelectionImpl : SelectionImpl, LocalSelection {

   internal LocalSelectionImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

   // "named( string ) : VelteLix.LocalSelection"
   public LocalSelection named(string selTag )
   {
    // The setter sends the tag as a String pair and the getter below sends none, which is how the
    // two share one name.
    return (LocalSelection) APIEngine.RunMethod(this, "named", APIBaseType.String, selTag);

   }
   // "named() : string"
   public string named()
   {
    return (string) APIEngine.RunMethod(this, "named");


   }
}
}
