/*
 * Feature with nested function features, a model setter, data import, export to a file and
 * discard, and a list of function names.
 */
using System;

namespace VelteLix {
	public interface FunctionFeature : PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {
		FunctionFeatureList feature();

		FunctionFeature feature( String tag );

		FunctionFeature model( String model);

		void importData();

		void exportData( String filename );

		void discardData();

		String[] functionNames();

		FunctionFeature create( String tag, String oper );
	}

}
