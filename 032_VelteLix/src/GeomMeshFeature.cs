/*
 * Build state of a geometry or mesh feature: built, error, problem and warning flags, message,
 * status and data import.
 */
using System;

namespace VelteLix {
	public interface GeomMeshFeature : PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {

		bool isBuilt();

		bool hasError();

		bool hasProblem();

		bool hasWarning();

		String message();

		String status();

		void importData();
	}
}
