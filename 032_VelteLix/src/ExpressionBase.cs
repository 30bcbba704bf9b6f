/*
 * Named variable store: set gives a variable a string or numeric expression with an optional
 * description, and the contract also lists names, reads values and descriptions, removes, renames
 * and re-describes variables, mutators returning ExpressionBase.
 */
using System;

namespace VelteLix {

	public interface ExpressionBase : ModelEntity, PrimitiveModelEntity {

		ExpressionBase set( String var, String expr );

		ExpressionBase set( String var, double expr);

		ExpressionBase set( String var, String expr, String descr );

		ExpressionBase set( String var, double expr, String descr );

		String[] varnames();

		String get( String var );

		String descr( String var );

		ExpressionBase remove( String var );

		ExpressionBase descr( String var, String descr );

		ExpressionBase rename( String oldName, String newName );
	}
}
