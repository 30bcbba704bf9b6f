/*
 * List of problem features that inherits every call from GeomFeatureListImpl and adds none.
 */
using VelteLix.Engine;

namespace VelteLix
{
public class GeomProblemFeatureListImpl : GeomFeatureListImpl, GeomProblemFeatureList {

   internal GeomProblemFeatureListImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

}
}
