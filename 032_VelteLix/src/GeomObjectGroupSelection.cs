/*
 * A selection of geometry objects and their entity numbers that is also organized into int-keyed
 * details. Each detail links one object name, read with groupObject, to its entities, read with
 * groupEntities. The whole set is changed with addGroup, setGroup and removeGroup. Every mutator
 * returns GeomObjectGroupSelection, so calls chain without casts.
 */
using System;

namespace VelteLix {
	public interface GeomObjectGroupSelection : GeomObjectSelection, AbstractSelection, ModelEntity, PrimitiveModelEntity {
		GeomObjectGroupSelection    init();
		GeomObjectGroupSelection    init(int dim);
		GeomObjectGroupSelection    set(params String[] onames);
		GeomObjectGroupSelection    add(params String[] onames);
		GeomObjectGroupSelection    remove(params String[] onames);
		new GeomObjectGroupSelection        all(String oname);
		GeomObjectGroupSelection    set(String oname, int entity);
		/// <summary>
		/// The fixed entity before the params array means at least one entity is required. A call
		/// such as set(oname, 5) binds to the two-argument overload above, because C# prefers a
		/// normal-form match over an expanded params form.
		/// </summary>
		GeomObjectGroupSelection    set(String oname, int entity, params int[] entities);
		GeomObjectGroupSelection    set(String oname, int[] entities);
		GeomObjectGroupSelection    add(String oname, int entity, params int[] entities);
		GeomObjectGroupSelection    add(String oname, int[] entities);
		GeomObjectGroupSelection    remove(String oname, int entity, params int[] entities);
		GeomObjectGroupSelection    remove(String oname, int[] entities);
		GeomObjectGroupSelection    clear(String oname);
		String[] groupNames();
		GeomObjectGroupSelection    addGroup(params int[] details);
		GeomObjectGroupSelection    setGroup(params int[] details);
		GeomObjectGroupSelection    removeGroup(params int[] details);
		int[] group();
		String groupObject(int detail);
		int[] groupEntities(int detail);
		int size();
	}
}
