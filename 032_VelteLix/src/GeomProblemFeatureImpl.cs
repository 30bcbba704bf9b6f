/*
 * Problem feature proxy that only passes model and object identifiers to GeomFeatureImpl.
 */
using VelteLix.Engine;

namespace VelteLix
{
public class GeomProblemFeatureImpl : GeomFeatureImpl, GeomProblemFeature {

   internal GeomProblemFeatureImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

}
}
