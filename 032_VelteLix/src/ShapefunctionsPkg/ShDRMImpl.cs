/*
 * Server object proxy, built by APIEngine reflection via this internal (int, int) constructor.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShDRMImpl : ShapeFeatureImpl, ShDRM {
		internal ShDRMImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
