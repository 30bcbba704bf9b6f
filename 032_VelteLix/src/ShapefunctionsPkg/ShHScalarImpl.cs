/*
 * Server object proxy, created by APIEngine reflection via its internal (int, int) constructor.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShHScalarImpl : ShapeFeatureImpl, ShHScalar {
		internal ShHScalarImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
