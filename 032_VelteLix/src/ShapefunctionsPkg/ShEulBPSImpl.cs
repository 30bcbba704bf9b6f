/*
 * Server object proxy; its internal (int, int) constructor is what reflection calls.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShEulBPSImpl : ShapeFeatureImpl, ShEulBPS {
		internal ShEulBPSImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
