/*
 * Server object proxy; reflection calls this internal (int, int) constructor with IDs.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShHermImpl : ShapeFeatureImpl, ShHerm {
		internal ShHermImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
