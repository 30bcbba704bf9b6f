/*
 * Feature owning diagram sub-features by list or tag, a View, and creation of sub-features.
 */
using System;

namespace VelteLix {
	public interface Diagram : PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {

		DiagramFeatureList feature();

		DiagramFeature feature( String tag );

		View view();

		DiagramFeature create( String tag, String oper );
	}

}
