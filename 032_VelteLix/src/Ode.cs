/*
 * An entity holding a list of state names, each with its own ode equation and description, plus a
 * weak expression list, a value type and a type. The list setters take a whole array or a single
 * item at an int position.
 */
using System;

namespace VelteLix {
	public interface Ode : ModelEntity, StudyContainer {
		Ode		state(String[] statelist);
		Ode		state(int pos, String state);
		Ode		ode(String state, String equation);
		Ode		descr(String state, String descr);
		Ode		weak(String[] wlist);
		Ode		valueType(String valueType);
		Ode		weak(int pos, String wexpr);
		String[]	weak();
		String		valueType();
		String[]	state();
		String		descr(String state);
		String		ode(String state);
		String		type();
		Ode		type(String type);
	}
}
