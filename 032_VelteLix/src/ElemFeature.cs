/*
 * Node of an element feature tree: children are reached by field name or position index, it holds
 * a string value, and set stores a string, array or jagged array of strings under a name.
 */
using System;

namespace VelteLix {
	public interface ElemFeature : SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {

		ElemFeatureList field();

		ElemFeature field( String name );

		ElemFeatureList pos();

		ElemFeature pos( int index );

		String value();

		ElemFeature value( String value );

		ElemFeature set( String name, String value );

		ElemFeature set( String name, String[] value );

		ElemFeature set( String name, String[][] value );

	}

}
