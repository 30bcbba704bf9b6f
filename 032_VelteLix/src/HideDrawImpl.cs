/*
 * Hide-draw entry that inherits all behaviour from LocalGeomObjectSelectionImpl.
 */
using VelteLix.Engine;

namespace VelteLix
{
public class HideDrawImpl : LocalGeomObjectSelectionImpl, HideDraw {

   internal HideDrawImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

}
}
