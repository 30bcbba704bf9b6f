/*
 * A Selection whose named members are redeclared with new, so the tag setter returns
 * LocalSelection instead of the base type.
 */
using System;

namespace VelteLix {
	public interface LocalSelection : Selection, AbstractSelection, ModelEntity {
		new LocalSelection    named(String selTag);
		new String            named();
	}
}
