/*
 * Server object proxy; APIEngine reflection passes model and object IDs here.
 */
using VelteLix.Engine;

namespace VelteLix.ShapefunctionsPkg {
	public class ShVecImpl : ShapeFeatureImpl, ShVec {
		internal ShVecImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) {}
	}
}
