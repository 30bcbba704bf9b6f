/*
 * Geometry object proxy that adds nothing to GeomContainerImpl beyond its internal constructor.
 */
using VelteLix.Engine;

namespace VelteLix
{
public class GeomObjectImpl : GeomContainerImpl, GeomObject {

   internal GeomObjectImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

}
}
