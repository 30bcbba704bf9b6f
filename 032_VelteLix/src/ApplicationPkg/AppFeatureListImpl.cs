/*
 * Adds a typed create to the list inherited from PropFeatureListImpl, casting the reply to
 * AppFeature; enumerating the list still yields PropFeature items.
 */
using System;
using VelteLix.Engine;

namespace VelteLix.ApplicationPkg
{
 public class AppFeatureListImpl : PropFeatureListImpl, AppFeatureList
 {
  internal AppFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
  {
  }

  public AppFeature create(String tag, String oper)
  {
   return (AppFeature)APIEngine.RunMethod(this, "create", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper, });
  }
 }
}
