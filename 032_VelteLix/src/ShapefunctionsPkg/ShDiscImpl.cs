/*
 * Server object proxy; APIEngine reflection calls its internal (int, int) constructor.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShDiscImpl : ShapeFeatureImpl, ShDisc {
		internal ShDiscImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
