/*
 * Result feature that nests its own export features by list or tag, can be run, and creates
 * children.
 */
using System;

namespace VelteLix {
	public interface ExportFeature : ResultBaseFeature, PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {

		ExportFeatureList feature();

		ExportFeature feature( String tag );

		void run();

		ExportFeature create( String tag, String oper );
	}

}
