/*
 * Exposes a group selection of geometry objects as a thin proxy: every method passes this
 * instance, a method name and its arguments to APIEngine.RunMethod, then casts the reply.
 * Arguments travel as type tag and value pairs in parameter order, so the tags an overload sends
 * are what tell the engine which variant is meant. Methods that change the selection return the
 * reply typed as GeomObjectGroupSelection, so callers can chain calls; the query methods cast the
 * reply to arrays, a string or an int.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
public class GeomObjectGroupSelectionImpl : GeomObjectSelectionImpl, GeomObjectGroupSelection {

   /// <summary>
   /// The model and object identifiers go to the base class unchanged; being internal, this
   /// constructor can be called only from inside this assembly.
   /// </summary>
   internal GeomObjectGroupSelectionImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

   // "init() : void"
   public GeomObjectGroupSelection init()
   {
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "init");

   }
   // "init( int ) : void"
   public GeomObjectGroupSelection init(int dim )
   {
    // The dimension is sent with an Integer tag; the parameterless init above sends no argument
    // pairs, and that difference is what separates the two engine calls.
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "init", APIBaseType.Integer, dim);

   }

   // "set( string[] ) : void"
   public new GeomObjectGroupSelection set(params string[] onames )
   {
    // The new modifier hides the base set of the same signature, so a call made through a
    // base-class reference binds to the base version instead. Because of params, set() with no
    // names sends an empty array, not null.
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "set", APIBaseType.StringArray, onames);

   }

   // "add( string[] ) : void"
   public new GeomObjectGroupSelection add(params string[] onames )
   {
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "add", APIBaseType.StringArray, onames);

   }

   // "remove( string[] ) : void"
   public new GeomObjectGroupSelection remove(params string[] onames )
   {
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "remove", APIBaseType.StringArray, onames);

   }

   // "all( string ) : void"
   public new GeomObjectGroupSelection all(string oname )
   {
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "all", APIBaseType.String, oname);

   }

   // "set( string, int ) : void"
   public new GeomObjectGroupSelection set(string oname, int entity )
   {
    // Overload example: set("o", 3) binds here, because a match in normal form beats the params
    // overload below in its expanded form. set("o", 3, 4) binds to that next overload and sends 3
    // and the array {4} as separate Integer and IntegerArray pairs.
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "set", APIBaseType.String, oname, APIBaseType.Integer, entity);

   }
   // "set( string, int, int[] ) : void"
   public new GeomObjectGroupSelection set(string oname, int entity, params int[] entities )
   {
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "set", APIBaseType.String, oname, APIBaseType.Integer, entity, APIBaseType.IntegerArray, entities);

   }
   // "set( string, int[] ) : void"
   public new GeomObjectGroupSelection set(string oname, int[] entities )
   {
    // A plain int[] argument binds here and sends only a String and an IntegerArray pair, with no
    // separate Integer entry.
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "set", APIBaseType.String, oname, APIBaseType.IntegerArray, entities);

   }

   // "add( string, int, int[] ) : void"
   public new GeomObjectGroupSelection add(string oname, int entity, params int[] entities )
   {
    // Unlike set, add has no (string, int) overload, so add("o", 3) binds here in expanded form
    // and sends an empty IntegerArray after the Integer 3.
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "add", APIBaseType.String, oname, APIBaseType.Integer, entity, APIBaseType.IntegerArray, entities);

   }
   // "add( string, int[] ) : void"
   public new GeomObjectGroupSelection add(string oname, int[] entities )
   {
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "add", APIBaseType.String, oname, APIBaseType.IntegerArray, entities);

   }

   // "remove( string, int, int[] ) : void"
   public new GeomObjectGroupSelection remove(string oname, int entity, params int[] entities )
   {
    // As with add, remove("o", 3) lands here and sends an empty IntegerArray after the single
    // entity.
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "remove", APIBaseType.String, oname, APIBaseType.Integer, entity, APIBaseType.IntegerArray, entities);

   }
   // "remove( string, int[] ) : void"
   public new GeomObjectGroupSelection remove(string oname, int[] entities )
   {
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "remove", APIBaseType.String, oname, APIBaseType.IntegerArray, entities);

   }

   // "clear( string ) : void"
   public new GeomObjectGroupSelection clear(string oname )
   {
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "clear", APIBaseType.String, oname);

   }

   // "groupNames() : string[]"
   public string[] groupNames()
   {
    // The reply is cast straight to string[]: a null reply passes through as null, and a reply of
    // any other type throws InvalidCastException.
    return (string[]) APIEngine.RunMethod(this, "groupNames");

   }

   // "addGroup( int[] ) : void"
   public GeomObjectGroupSelection addGroup(params int[] details )
   {
    // The detail numbers go as one IntegerArray pair; addGroup(), setGroup() and removeGroup()
    // with no arguments send an empty array.
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "addGroup", APIBaseType.IntegerArray, details);

   }

   // "setGroup( int[] ) : void"
   public GeomObjectGroupSelection setGroup(params int[] details )
   {
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "setGroup", APIBaseType.IntegerArray, details);

   }

   // "removeGroup( int[] ) : void"
   public GeomObjectGroupSelection removeGroup(params int[] details )
   {
    return (GeomObjectGroupSelection) APIEngine.RunMethod(this, "removeGroup", APIBaseType.IntegerArray, details);

   }

   // "group() : int[]"
   public int[] group()
   {
    return (int[]) APIEngine.RunMethod(this, "group");

   }

   // "groupObject( int ) : string"
   public string groupObject(int detail )
   {
    // The detail index is sent as one Integer pair, and the reply is cast to string.
    return (string) APIEngine.RunMethod(this, "groupObject", APIBaseType.Integer, detail);

   }

   // "groupEntities( int ) : int[]"
   public int[] groupEntities(int detail )
   {
    return (int[]) APIEngine.RunMethod(this, "groupEntities", APIBaseType.Integer, detail);

   }

   // "size() : int"
   public int size()
   {
    // Unboxing to int means a null reply throws NullReferenceException here rather than giving
    // zero.
    return (int) APIEngine.RunMethod(this, "size");


   }
}
}
