/*
 * Coordinate system feature reporting coordinate names, orthonormal and linear flags, and
 * FeatureInfo entries from the physics package, all or by tag.
 */
using System;

using VelteLix.PhysicsPkg;

namespace VelteLix {
	public interface Coordsys : PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {
		String[] coord();

		bool isOrthonormal();

		bool isLinear();

		FeatureInfoList featureInfo();

		FeatureInfo featureInfo(String tag);
	}

}
