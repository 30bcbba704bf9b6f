/*
 * Feature exposing a default XDLocalSelection and named ones, on top of parameter and study
 * container contracts.
 */
using System;

namespace VelteLix {
	public interface ConstrFeature : ParameterEntity, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer, ParameterContainer, StudyContainer {
		XDLocalSelection selection();

		XDLocalSelection selection(String name);
	}

}
