/*
 * Feature with nested Cpl children by list or tag, named local selections, a type string and child
 * creation.
 */
using System;

namespace VelteLix {
	public interface Cpl : PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {

		CplList feature();

		Cpl feature( String tag );

		LocalSelection selection( String name );

		String type();

		Cpl create( String tag, String oper );
	}

}
