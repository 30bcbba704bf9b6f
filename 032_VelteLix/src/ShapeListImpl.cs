/*
 * Proxies a list of shapes. Its only own member asks the engine to create a shape from a tag and a
 * frame tag, sent as two STRING pairs.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
    public class ShapeListImpl : ModelEntityListImpl<Shape>, ShapeList
    {
        internal ShapeListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public Shape create(System.String tag, System.String frameTag)
        {
            return ((Shape)APIEngine.RunMethod(this, "create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, frameTag}));
        }
    }
}
