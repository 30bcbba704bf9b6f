/*
 * Fixes the generic entity list to PropFeature items, so foreach yields PropFeature, and adds
 * create, which forwards tag and oper to APIEngine.RunMethod and casts the reply to PropFeature.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
 public class PropFeatureListImpl : ModelEntityListImpl<PropFeature>, PropFeatureList
 {
  internal PropFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
  {
  }

  public PropFeature create(String tag, String oper)
  {
   return (PropFeature)APIEngine.RunMethod(this, "create", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper, });
  }
 }
}
