/*
 * Typed list of geometry objects, with all behaviour inherited from the generic entity list.
 */
using VelteLix.Engine;

namespace VelteLix
{
public class GeomObjectListImpl : GenericModelEntityListImpl<GeomObject>, GeomObjectList {

   internal GeomObjectListImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

}
}
