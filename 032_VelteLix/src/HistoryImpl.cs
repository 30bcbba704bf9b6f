/*
 * Switches the model history on and off, and reads or sets its completion flag, all through
 * APIEngine.RunMethod.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
public class HistoryImpl : ModelEntityImpl, History {

   internal HistoryImpl( int ModelID, int ObjectID ) : base( ModelID, ObjectID) {}

   // "enable() : void"
   public void enable()
   {
      // The fully qualified name refers to the same APIEngine type that the using directive
      // imports.
      VelteLix.Engine.APIEngine.RunMethod(this, "enable");
   }
   

   // "disable() : void"
   public void disable()
   {
      VelteLix.Engine.APIEngine.RunMethod(this, "disable");
   }

   // "complete( boolean ) : void"
   public void complete(bool isComplete )
   {
    VelteLix.Engine.APIEngine.RunMethod(this, "complete", APIBaseType.Boolean, isComplete);

   }

   // "isComplete() : boolean"
   public bool isComplete()
   {
    // Unboxing to bool throws on a null reply instead of giving false.
    return (bool) APIEngine.RunMethod(this, "isComplete");


   }
}
}
