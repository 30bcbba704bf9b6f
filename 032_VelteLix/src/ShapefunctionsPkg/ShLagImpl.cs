/*
 * Proxy for a server object, built via its internal (int, int) constructor.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShLagImpl : ShapeFeatureImpl, ShLag {
		internal ShLagImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
