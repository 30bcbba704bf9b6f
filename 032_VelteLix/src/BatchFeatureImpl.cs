/*
 * Wraps a batch feature held by APIEngine, adding run control, study attachment and child-feature
 * access to the inherited property methods. Each member sends its name and marker/value pairs to
 * APIEngine.RunMethod with this instance, and the void members discard whatever the engine
 * returns.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
 public class BatchFeatureImpl : PropFeatureImpl, BatchFeature
 {
  internal BatchFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
  {
  }

  public void run()
  {
   APIEngine.RunMethod(this, "run", new Object[] {  });
  }

  public BatchFeatureList feature()
  {
   return (BatchFeatureList)APIEngine.RunMethod(this, "feature", new Object[] {  });
  }

  public BatchFeature feature(String tag)
  {
   return (BatchFeature)APIEngine.RunMethod(this, "feature", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, });
  }

  public void attach(String study)
  {
   APIEngine.RunMethod(this, "attach", new Object[] { PrimitiveDataTypeSerializer.STRING, study, });
  }

  public void detach()
  {
   APIEngine.RunMethod(this, "detach", new Object[] {  });
  }

  /// <summary>
  /// Setter half of the study pair: it sends the tag and drops the reply, while the parameterless
  /// overload below reads the value back as a String.
  /// </summary>
  public void study(String tag)
  {
   APIEngine.RunMethod(this, "study", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, });
  }

  public String study()
  {
   return (String)APIEngine.RunMethod(this, "study", new Object[] {  });
  }

  public BatchFeature create(String tag, String oper)
  {
   return (BatchFeature)APIEngine.RunMethod(this, "create", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper, });
  }

  public void continueRun()
  {
   APIEngine.RunMethod(this, "continueRun", new Object[] {  });
  }
 }
}
