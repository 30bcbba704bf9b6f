/*
 * Wraps a geometry sequence: each method sends this instance, a method name and its arguments as
 * type tag and value pairs to APIEngine.RunMethod. It then casts the reply to the declared return
 * type, or drops it for void methods. No fields are declared here, so every value a method returns
 * is whatever that call gives back. Many settings come as a pair of overloads under one name, a
 * read with no arguments and a write with one. The two are told apart only by whether an argument
 * pair follows the name.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
public class GeomSequenceImpl : GeomContainerImpl, GeomSequence {

   /// <summary>
   /// The identifiers pass unchanged to GeomContainerImpl; GeomSubsequenceImpl derives from this
   /// class and reuses every method below.
   /// </summary>
   internal GeomSequenceImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

   // "angularUnit() : string"
   public string angularUnit()
   {
    // This read form sends no argument pairs after the name, while the overload below sends one
    // String pair under the same name.
    return (string) APIEngine.RunMethod(this, "angularUnit");

   }

   // "angularUnit( string ) : VelteLix.GeomSequence"
   public GeomSequence angularUnit(string angularUnit )
   {
    // The write form returns the reply cast to GeomSequence, so a unit change can be chained with
    // other setters such as lengthUnit or geomRep.
    return (GeomSequence) APIEngine.RunMethod(this, "angularUnit", APIBaseType.String, angularUnit);

   }


   // "inputParam() : VelteLix.ModelParam"
   public ModelParam inputParam()
   {
    // A null reply passes through the reference cast as null, and a reply of any other type throws
    // InvalidCastException.
    return (ModelParam) APIEngine.RunMethod(this, "inputParam");

   }

   // "axisymmetric( boolean ) : VelteLix.GeomSequence"
   public new GeomSequence axisymmetric(bool isaxi )
   {
    // The new modifier hides the base member of this signature, so a call through a base-class
    // reference binds to the base version and its return type instead.
    return (GeomSequence) APIEngine.RunMethod(this, "axisymmetric", APIBaseType.Boolean, isaxi);

   }

   // "current() : string"
   public string current()
   {
    return (string) APIEngine.RunMethod(this, "current");

   }


   // "defeaturing( string ) : VelteLix.GeomDefeature"
   public GeomDefeature defeaturing(string tag )
   {
    // The tag is forwarded as a single String pair, and the reply is cast to GeomDefeature.
    return (GeomDefeature) APIEngine.RunMethod(this, "defeaturing", APIBaseType.String, tag);

   }



   // "delete( string[] ) : void"
   public void delete(string[] obj )
   {
    // The engine reply is ignored; the names array is sent as one StringArray pair exactly as
    // given, including when it is null.
    APIEngine.RunMethod(this, "delete", APIBaseType.StringArray, obj);

   }


   // "loaded() : boolean"
   public bool loaded()
   {
    // Unboxing to bool throws NullReferenceException on a null reply and InvalidCastException on a
    // reply of any other type.
    return (bool) APIEngine.RunMethod(this, "loaded");

   }

   // "linked() : boolean"
   public bool linked()
   {
    return (bool) APIEngine.RunMethod(this, "linked");

   }

   // "create( string, string ) : VelteLix.GeomFeature"
   public new GeomFeature create(string tag, string type )
   {
    // The tag and the type are sent in that order, so swapping the arguments swaps the String
    // pairs the engine receives.
    return (GeomFeature) APIEngine.RunMethod(this, "create", APIBaseType.String, tag, APIBaseType.String, type);

   }

   // "filename() : string"
   public string filename()
   {
    return (string) APIEngine.RunMethod(this, "filename");

   }

   // "filename( string ) : void"
   public void filename(string filename )
   {
    // This setter shares its name with the getter above but returns nothing, unlike angularUnit or
    // lengthUnit, which return the sequence.
    APIEngine.RunMethod(this, "filename", APIBaseType.String, filename);

   }

   // "tagInFile() : string"
   public string tagInFile()
   {
    return (string) APIEngine.RunMethod(this, "tagInFile");

   }
   // "tagInFile( string ) : VelteLix.GeomSequence"
   public GeomSequence tagInFile(string tag )
   {
    // The write form of tagInFile returns the sequence, while the read form above returns a
    // string.
    return (GeomSequence) APIEngine.RunMethod(this, "tagInFile", APIBaseType.String, tag);

   }

   // "labelInFile() : string"
   public string labelInFile()
   {
    return (string) APIEngine.RunMethod(this, "labelInFile");

   }

   // "versionInFile() : string"
   public string versionInFile()
   {
    return (string) APIEngine.RunMethod(this, "versionInFile");

   }

   // "dateModifiedInFile() : string"
   public string dateModifiedInFile()
   {
    return (string) APIEngine.RunMethod(this, "dateModifiedInFile");

   }

   // "commentsInFile() : string"
   public string commentsInFile()
   {
    return (string) APIEngine.RunMethod(this, "commentsInFile");

   }

   // "reload() : void"
   public void reload()
   {
    APIEngine.RunMethod(this, "reload");

   }

   // "relink() : void"
   public void relink()
   {
    APIEngine.RunMethod(this, "relink");

   }

   // "export() : VelteLix.GeomExport"
   public GeomExport export()
   {
    // With no arguments the call returns a GeomExport; passing a file name selects the void
    // overload below, which discards the reply.
    return (GeomExport) APIEngine.RunMethod(this, "export");

   }
   // "export( string ) : void"
   public void export(string filename )
   {
    APIEngine.RunMethod(this, "export", APIBaseType.String, filename);

   }

   // "exportFinal( string ) : void"
   public void exportFinal(string filename )
   {
    APIEngine.RunMethod(this, "exportFinal", APIBaseType.String, filename);

   }

   // "feature() : VelteLix.GeomFeatureList"
   public new GeomFeatureList feature()
   {
    // Both feature methods hide base members with new; the string overload sends the feature tag
    // as one String pair and casts the reply to GeomFeature.
    return (GeomFeatureList) APIEngine.RunMethod(this, "feature");

   }
   // "feature( string ) : VelteLix.GeomFeature"
   public new GeomFeature feature(string fTag )
   {
    return (GeomFeature) APIEngine.RunMethod(this, "feature", APIBaseType.String, fTag);

   }


   // "geomRep() : string"
   public string geomRep()
   {
    return (string) APIEngine.RunMethod(this, "geomRep");

   }

   // "geomRep( string ) : VelteLix.GeomSequence"
   public GeomSequence geomRep(string geomrep )
   {
    // The representation name goes as a String pair, and the reply is cast back to GeomSequence
    // for chaining.
    return (GeomSequence) APIEngine.RunMethod(this, "geomRep", APIBaseType.String, geomrep);

   }

   // "autoRebuild() : string"
   public string autoRebuild()
   {
    return (string) APIEngine.RunMethod(this, "autoRebuild");

   }

   // "autoRebuild( string ) : VelteLix.GeomSequence"
   public GeomSequence autoRebuild(string auto )
   {
    return (GeomSequence) APIEngine.RunMethod(this, "autoRebuild", APIBaseType.String, auto);

   }

   // "geomScaleFactor() : double"
   public double geomScaleFactor()
   {
    // Unboxing to double needs the reply to be a boxed double; a boxed int or float throws
    // InvalidCastException instead of converting.
    return (double) APIEngine.RunMethod(this, "geomScaleFactor");

   }

   // "insertFile( string, string ) : void"
   public void insertFile(string filename, string sequencename )
   {
    // The file name goes first and the sequence name second, each as a String pair, and any reply
    // is discarded.
    APIEngine.RunMethod(this, "insertFile", APIBaseType.String, filename, APIBaseType.String, sequencename);

   }


   // "insertSequence( string, string ) : void"
   public void insertSequence(string modeltag, string sequencename )
   {
    // This call has the same shape as insertFile, but its first string is a model tag rather than
    // a file name.
    APIEngine.RunMethod(this, "insertSequence", APIBaseType.String, modeltag, APIBaseType.String, sequencename);

   }

   // "isAxisymmetric() : boolean"
   public bool isAxisymmetric()
   {
    return (bool) APIEngine.RunMethod(this, "isAxisymmetric");

   }

   // "lengthUnit() : string"
   public string lengthUnit()
   {
    return (string) APIEngine.RunMethod(this, "lengthUnit");

   }

   // "lengthUnit( string ) : VelteLix.GeomSequence"
   public GeomSequence lengthUnit(string lengthUnit )
   {
    return (GeomSequence) APIEngine.RunMethod(this, "lengthUnit", APIBaseType.String, lengthUnit);

   }

   // "obj( string ) : VelteLix.GeomObject"
   public GeomObject obj(string name )
   {
    // The object is looked up by name and the reply is cast to GeomObject, so a null reply comes
    // back as null.
    return (GeomObject) APIEngine.RunMethod(this, "obj", APIBaseType.String, name);

   }
   // "objectNames() : string[]"
   public string[] objectNames()
   {
    return (string[]) APIEngine.RunMethod(this, "objectNames");

   }

   // "localParam() : VelteLix.ModelParam"
   public ModelParam localParam()
   {
    return (ModelParam) APIEngine.RunMethod(this, "localParam");

   }

   // "repairTol() : double"
   public double repairTol()
   {
    return (double) APIEngine.RunMethod(this, "repairTol");

   }

   // "repairTol( double ) : void"
   public void repairTol(double repairtol )
   {
    // The setter sends the tolerance with a Double tag and ignores the reply.
    APIEngine.RunMethod(this, "repairTol", APIBaseType.Double, repairtol);

   }


   // "run() : void"
   public void run()
   {
    // There are two run forms: this one sends no arguments and returns nothing, while run with a
    // feature tag returns the reply cast to GeomSequence.
    APIEngine.RunMethod(this, "run");

   }

   // "run( string ) : VelteLix.GeomSequence"
   public GeomSequence run(string fTag )
   {
    return (GeomSequence) APIEngine.RunMethod(this, "run", APIBaseType.String, fTag);

   }

   // "runCurrent() : VelteLix.GeomSequence"
   public GeomSequence runCurrent()
   {
    return (GeomSequence) APIEngine.RunMethod(this, "runCurrent");

   }

   // "runPre( string ) : VelteLix.GeomSequence"
   public GeomSequence runPre(string fTag )
   {
    return (GeomSequence) APIEngine.RunMethod(this, "runPre", APIBaseType.String, fTag);

   }

   // "scale( string[], double[], double[] ) : void"
   public void scale(string[] obj, double[] factor, double[] center )
   {
    // The overload is chosen by the static type of factor: a double[] binds here with a
    // DoubleArray tag, and a single double binds below with a Double tag. In both, center is sent
    // as a DoubleArray.
    APIEngine.RunMethod(this, "scale", APIBaseType.StringArray, obj, APIBaseType.DoubleArray, factor, APIBaseType.DoubleArray, center);

   }
   // "scale( string[], double, double[] ) : void"
   public void scale(string[] obj, double factor, double[] center )
   {
    APIEngine.RunMethod(this, "scale", APIBaseType.StringArray, obj, APIBaseType.Double, factor, APIBaseType.DoubleArray, center);

   }

   // "scaleUnitValue() : boolean"
   public bool scaleUnitValue()
   {
    return (bool) APIEngine.RunMethod(this, "scaleUnitValue");

   }

   // "scaleUnitValue( boolean ) : VelteLix.GeomSequence"
   public GeomSequence scaleUnitValue(bool scale )
   {
    // The flag is sent with a Boolean tag; the read form above unboxes the reply to bool.
    return (GeomSequence) APIEngine.RunMethod(this, "scaleUnitValue", APIBaseType.Boolean, scale);

   }

   // "selection() : VelteLix.GeomObjectSelectionFeatureList"
   public new GeomObjectSelectionFeatureList selection()
   {
    // Both selection methods hide base members with new and narrow the return types to the
    // geometry object selection feature list and feature.
    return (GeomObjectSelectionFeatureList) APIEngine.RunMethod(this, "selection");

   }
   // "selection( string ) : VelteLix.GeomObjectSelectionFeature"
   public new GeomObjectSelectionFeature selection(string selTag )
   {
    return (GeomObjectSelectionFeature) APIEngine.RunMethod(this, "selection", APIBaseType.String, selTag);

   }


   // "setGeom( string ) : void"
   public void setGeom(string fileName )
   {
    APIEngine.RunMethod(this, "setGeom", APIBaseType.String, fileName);

   }

   // "stepInto( string ) : VelteLix.GeomSequence"
   public GeomSequence stepInto(string partInstanceTag )
   {
    // The part instance tag is forwarded as one String pair, and the reply is cast to
    // GeomSequence.
    return (GeomSequence) APIEngine.RunMethod(this, "stepInto", APIBaseType.String, partInstanceTag);

   }
   // "measure() : VelteLix.GeomMeasure"
   public GeomMeasure measure()
   {
    return (GeomMeasure) APIEngine.RunMethod(this, "measure");

   }
   // "measureFinal() : VelteLix.GeomMeasureFinal"
   public GeomMeasureFinal measureFinal()
   {
    return (GeomMeasureFinal) APIEngine.RunMethod(this, "measureFinal");

   }

   // "move( string[], double[] ) : void"
   public void move(string[] obj, double[] dist )
   {
    // obj and dist are sent as StringArray and DoubleArray pairs; nothing here checks that their
    // lengths agree.
    APIEngine.RunMethod(this, "move", APIBaseType.StringArray, obj, APIBaseType.DoubleArray, dist);

   }
   
   // "runAll() : VelteLix.GeomSequence"
   public GeomSequence runAll()
   {
    // runAll, runCurrent and runPre all return the reply cast to GeomSequence; among the run
    // methods only the parameterless run is void.
    return (GeomSequence) APIEngine.RunMethod(this, "runAll");


   }
}
}
