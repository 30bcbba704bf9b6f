/*
 * Subsequence that reuses every GeomSequenceImpl call unchanged and adds only its internal
 * constructor.
 */
using VelteLix.Engine;

namespace VelteLix
{
public class GeomSubsequenceImpl : GeomSequenceImpl, GeomSubsequence {

   internal GeomSubsequenceImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

}
}
