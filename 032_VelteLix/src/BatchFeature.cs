/*
 * Runnable feature with its own nested feature list, tag lookup and create, plus attaching to and
 * detaching from a study and a study tag getter and setter.
 */
using System;

namespace VelteLix {
	public interface BatchFeature : PropFeature, SelectionEntity, ModelEntity, PrimitiveModelEntity, SelectionContainer {

		void run();

		BatchFeatureList feature();

		BatchFeature feature( String tag );

		void attach( String study );

		void detach();

		void study( String tag );

		String study();

		BatchFeature create( String tag, String oper );

		void continueRun();
	}

}
