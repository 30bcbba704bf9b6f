/*
 * Extends the property-feature list with a create that returns BatchFeature and a move that sends
 * tag and newPosition; both go through APIEngine.RunMethod with marker/value argument pairs.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
 public class BatchFeatureListImpl : PropFeatureListImpl, BatchFeatureList
 {
  internal BatchFeatureListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
  {
  }

  public BatchFeature create(String tag, String oper)
  {
   return (BatchFeature)APIEngine.RunMethod(this, "create", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, oper, });
  }

  public void move(String tag, int newPosition)
  {
   APIEngine.RunMethod(this, "move", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.INT, newPosition, });
  }
 }
}
