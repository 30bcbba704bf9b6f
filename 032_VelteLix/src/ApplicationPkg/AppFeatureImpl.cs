/*
 * Wraps an application feature held by APIEngine, adding child-feature lookup, run and create to
 * the property access inherited from PropFeatureImpl; each method sends its name and marker/value
 * pairs to APIEngine.RunMethod and casts the reply.
 */
using System;
using VelteLix.Engine;

namespace VelteLix.ApplicationPkg
{
 public class AppFeatureImpl : PropFeatureImpl, AppFeature
 {
  internal AppFeatureImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
  {
  }

  public AppFeatureList feature()
  {
   return (AppFeatureList)APIEngine.RunMethod(this, "feature", new Object[] {  });
  }

  /// <summary>
  /// Shares the engine name "feature" with the list overload above; only the one-pair argument
  /// array tells the two calls apart.
  /// </summary>
  public AppFeature feature(String tag)
  {
   return (AppFeature)APIEngine.RunMethod(this, "feature", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, });
  }

  public String[] run(String action)
  {
   return (String[])APIEngine.RunMethod(this, "run", new Object[] { PrimitiveDataTypeSerializer.STRING, action, });
  }

  public AppFeature create(String tag, String oper)
  {
   return (AppFeature)APIEngine.RunMethod(this, "create", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper, });
  }
 }
}
