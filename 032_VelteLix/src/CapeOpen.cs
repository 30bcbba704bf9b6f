/*
 * Entity exposing a feature list plus lookup and creation of CapeOpenFeature children by tag.
 */
using System;

namespace VelteLix {
	public interface CapeOpen : ModelEntity, PrimitiveModelEntity {
		CapeOpenFeatureList feature();

		CapeOpenFeature feature( String tag );

		CapeOpenFeature create( String tag, String oper );
	}

}
