/*
 * Entity defined either by a global count or by shape tags, each readable and settable, owning a
 * list of ConstrFeature children.
 */
using System;

namespace VelteLix {
	public interface Constr : ModelEntity, PrimitiveModelEntity {
		int global();

		Constr global(int nglobal);

		Constr shape( String[] shtags );

		String[] shape();

		ConstrFeatureList feature();

		ConstrFeature feature( String tag );

		ConstrFeature create( String tag);
	}

}
