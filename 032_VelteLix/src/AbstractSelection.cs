/*
 * Selection contract with global and geometry flags, its dimensions, and entity index arrays per
 * dimension, optionally per named object.
 */
using System;

namespace VelteLix {
	public interface AbstractSelection : ModelEntity, PrimitiveModelEntity {

		bool isGlobal();

		bool isGeom();

		String geom();

		int[] dimension();

		int[] entities( int dim );

		int[] entities( String oname, int dim );

		int[] interiorEntities( int dim );

		bool isInheriting();

		String[] objects();

	}

}
