/*
 * Feature proxy that adds nothing to GeomFeatureImpl beyond passing model and object identifiers.
 */
using VelteLix.Engine;

namespace VelteLix
{
public class GeomSubsequenceCallFeatureImpl : GeomFeatureImpl, GeomSubsequenceCallFeature {

   internal GeomSubsequenceCallFeatureImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

}
}
