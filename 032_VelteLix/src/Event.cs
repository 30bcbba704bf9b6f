/*
 * Event contract with condition, period and start expressions, each readable and settable, and
 * reinit entries as a list or by tag.
 */
using System;

namespace VelteLix {
	public interface Event : ModelEntity, PrimitiveModelEntity {
		new Event condition( String expr );

		new String condition();

		new Event period( String expr );

		new String period();

		new InitList reinit();

		new Init reinit( String tag);

		new Event start( String expr );

		new String start();
	}

}
