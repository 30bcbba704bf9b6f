/*
 * ElemFeature that adds src and geomdim child lists, each also looked up by prefix.
 */
using System;

namespace VelteLix {
	public interface Element : ElemFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer, StudyContainer {
		
		ElemFeatureList src();

		ElemFeature src(String prefix);

		ElemFeatureList geomdim();

		ElemFeature geomdim(String prefix);
	}

}
