/*
 * Adds one factory call to the entity list of selection features and forwards its tag and type to
 * the engine.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
public class GeomObjectSelectionFeatureListImpl : ModelEntityListImpl<GeomObjectSelectionFeature>, GeomObjectSelectionFeatureList {

   internal GeomObjectSelectionFeatureListImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

   // "create( string, string ) : VelteLix.GeomObjectSelectionFeature"
   public GeomObjectSelectionFeature create(string selectionTag, string selectionType )
   {
    // Both strings go as String pairs, tag first, then type; the reply is cast to
    // GeomObjectSelectionFeature, so a reply of another type throws InvalidCastException.
    return (GeomObjectSelectionFeature) APIEngine.RunMethod(this, "create", APIBaseType.String, selectionTag, APIBaseType.String, selectionType);

   }
}
}
