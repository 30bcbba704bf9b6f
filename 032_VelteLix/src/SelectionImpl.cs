/*
 * Forwards selection calls to APIEngine.RunMethod, turning each argument into a type tag and value
 * pair in parameter order. It casts the reply to Selection or to the declared query type. The geom
 * overloads differ only in how many pairs they send and of which type, so the argument list is
 * what selects the engine variant.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
public class SelectionImpl : AbstractSelectionImpl, Selection {

   internal SelectionImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

   // "global() : VelteLix.Selection"
   public Selection global()
   {
    return (Selection) APIEngine.RunMethod(this, "global");

   }

   // "geom( string ) : VelteLix.Selection"
   public Selection geom(string geom )
   {
    // geom("x") sends one String pair, geom("x", 2) adds an Integer pair, and geom(2) sends only
    // an Integer pair, with no geometry name.
    return (Selection) APIEngine.RunMethod(this, "geom", APIBaseType.String, geom);

   }
   // "geom( string, int ) : VelteLix.Selection"
   public Selection geom(string geom, int dim )
   {
    return (Selection) APIEngine.RunMethod(this, "geom", APIBaseType.String, geom, APIBaseType.Integer, dim);

   }
   // "geom( string, int, int, string[] ) : VelteLix.Selection"
   public Selection geom(string geom, int highdim, int lowdim, string[] typelist )
   {
    // This overload sends four pairs in a fixed order: the name, the high dimension, the low
    // dimension, then the type list as a StringArray.
    return (Selection) APIEngine.RunMethod(this, "geom", APIBaseType.String, geom, APIBaseType.Integer, highdim, APIBaseType.Integer, lowdim, APIBaseType.StringArray, typelist);

   }

   // "geom( int ) : VelteLix.Selection"
   public Selection geom(int dim )
   {
    return (Selection) APIEngine.RunMethod(this, "geom", APIBaseType.Integer, dim);

   }

   // "allGeom() : VelteLix.Selection"
   public Selection allGeom()
   {
    return (Selection) APIEngine.RunMethod(this, "allGeom");

   }

   // "all() : VelteLix.Selection"
   public Selection all()
   {
    return (Selection) APIEngine.RunMethod(this, "all");

   }

   // "set( int[] ) : VelteLix.Selection"
   public new Selection set(params int[] entities )
   {
    // set, add and remove hide base members with new; because of params, set() sends an empty
    // IntegerArray rather than null.
    return (Selection) APIEngine.RunMethod(this, "set", APIBaseType.IntegerArray, entities);

   }

   // "add( int[] ) : VelteLix.Selection"
   public new Selection add(params int[] entities )
   {
    return (Selection) APIEngine.RunMethod(this, "add", APIBaseType.IntegerArray, entities);

   }

   // "remove( int[] ) : VelteLix.Selection"
   public new Selection remove(params int[] entities )
   {
    return (Selection) APIEngine.RunMethod(this, "remove", APIBaseType.IntegerArray, entities);

   }
   // "inherit( boolean ) : VelteLix.Selection"
   public Selection inherit(bool flag )
   {
    return (Selection) APIEngine.RunMethod(this, "inherit", APIBaseType.Boolean, flag);

   }

   // "inputDimension() : int"
   public int inputDimension()
   {
    // Unboxing the reply to int throws NullReferenceException on null rather than giving zero.
    return (int) APIEngine.RunMethod(this, "inputDimension");

   }

   // "inputEntities() : int[]"
   public int[] inputEntities()
   {
    return (int[]) APIEngine.RunMethod(this, "inputEntities");


   }
}
}
