/*
 * Entity whose resource and archive names can each be read or set.
 */
using System;

namespace VelteLix {
	public interface FileResource : ModelEntity, PrimitiveModelEntity {
		String resource();

		void resource( String name );

		String archive();

		void archive( String name );
	}

}
