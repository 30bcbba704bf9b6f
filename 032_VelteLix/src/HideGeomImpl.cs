/*
 * Hidden-geometry entry that inherits every call from LocalSelectionImpl.
 */
using VelteLix.Engine;

namespace VelteLix
{
public class HideGeomImpl : LocalSelectionImpl, HideGeom {

   internal HideGeomImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

}
}
