/*
 * Field entity with shape list, field name and type, each readable and settable, plus its geometry
 * tag.
 */
using System;

namespace VelteLix {
	public interface Field : ModelEntity, PrimitiveModelEntity {
		new Field shape(String[] shlist);

		new String[] shape();

		String field();

		Field field(String fname);

		String geom();

		String type();

		Field type(String type);
	}
}
