/*
 * Function feature that nests its own CapeOpenFeature list with lookup and create, and can store
 * persistence data, returning a CapeOpenFeature.
 */
using System;

namespace VelteLix {
	public interface CapeOpenFeature : FunctionFeature, PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {
		CapeOpenFeatureList feature();

		CapeOpenFeature feature( String tag );

		CapeOpenFeature storePersistenceData();

		CapeOpenFeature create( String tag, String oper );
	}

}
