/*
 * Feature contract that adds only a lookup of a local selection by name.
 */
using System;

namespace VelteLix {
	public interface BEMFeature : PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {
		LocalSelection selection( String name );
	}

}
