/*
 * Selection over named geometry objects and their entity numbers. It supports setting, adding and
 * removing whole objects or single entities, and carries a named tag. Mutators return
 * GeomObjectSelection so calls can be chained.
 */
using System;

namespace VelteLix {
	public interface GeomObjectSelection : AbstractSelection, ModelEntity, PrimitiveModelEntity {
		GeomObjectSelection    init();
		GeomObjectSelection    init(int dim);
		GeomObjectSelection    set(params String[] onames);
		GeomObjectSelection    add(params String[] onames);
		GeomObjectSelection    remove(params String[] onames);
		new GeomObjectSelection        all(String oname);
		GeomObjectSelection    set(String oname, int entity);
		GeomObjectSelection    set(String oname, int entity, params int[] entities);
		GeomObjectSelection    set(String oname, int[] entities);
		GeomObjectSelection    set(String[] onames, int[][] entities);
		GeomObjectSelection    add(String oname, int[] entities);
		GeomObjectSelection    add(String oname, int entity, params int[] entities);
		GeomObjectSelection    remove(String oname, int entity, params int[] entities);
		GeomObjectSelection    remove(String oname, int[] entities);
		GeomObjectSelection    clear(String oname);
		/// <summary>
		/// Both named members are marked new, which hides same-signature members of the base
		/// interfaces. The tag setter returns this selection type, and the parameterless form
		/// returns the tag string.
		/// </summary>
		new GeomObjectSelection        named(String selTag);
		new String named();
	}
}
