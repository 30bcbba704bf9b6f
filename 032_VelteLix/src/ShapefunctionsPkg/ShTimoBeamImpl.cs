/*
 * Server object proxy created by APIEngine reflection with model and object IDs.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShTimoBeamImpl : ShapeFeatureImpl, ShTimoBeam {
		internal ShTimoBeamImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
