/*
 * Local geometry object selection that only passes identifiers to GeomObjectSelectionImpl;
 * HideDrawImpl builds on it.
 */
using VelteLix.Engine;

namespace VelteLix
{
public class LocalGeomObjectSelectionImpl : GeomObjectSelectionImpl, LocalGeomObjectSelection {

   internal LocalGeomObjectSelectionImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

}
}
