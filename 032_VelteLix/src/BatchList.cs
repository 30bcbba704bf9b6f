/*
 * Tag-keyed container of batch features offering create, remove, lookup, tag listing, size and the
 * underlying feature list.
 */
using System;

namespace VelteLix {
	public interface BatchList : ModelEntity, PrimitiveModelEntity {

		BatchFeature create(String tag, String type);

		void remove(String tag);

		BatchFeatureList feature();

		String[] tags();

		int size();

		BatchFeature get(String tag);
	}

}
