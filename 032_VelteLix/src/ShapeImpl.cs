/*
 * Exposes one shape entity of a model as a thin proxy to the engine. Every member packs its
 * arguments into a flat object array, a PrimitiveDataTypeSerializer tag followed by its value, and
 * passes that array with the member's name string to APIEngine.RunMethod. It then casts the
 * returned object to the declared type. No state is kept here beyond the model and object IDs
 * handed to the base class, so each call goes to the engine.
 */
using System;
using VelteLix.Engine;

namespace VelteLix
{
    public class ShapeImpl : SelectionEntityImpl, Shape
    {
        /// <summary>
        /// Internal, so only code in this assembly wraps an engine object this way; both IDs pass
        /// unchanged to SelectionEntityImpl.
        /// </summary>
        internal ShapeImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID) { }
        public ShapeFeatureList feature()
        {
            return ((ShapeFeatureList)APIEngine.RunMethod(this, "feature", new object[0]));
        }
        /// <summary>
        /// This no-argument form reads the value. The overload below sends the same name string
        /// with one STRING-tagged argument, so the engine can tell the two apart only from the
        /// argument array.
        /// </summary>
        public System.String frame()
        {
            return ((System.String)APIEngine.RunMethod(this, "frame", new object[0]));
        }
        public Shape frame(System.String frameTag)
        {
            // For frameTag "x" the array is {STRING, "x"}: two entries per argument, tag first.
            return ((Shape)APIEngine.RunMethod(this, "frame", new object[]{PrimitiveDataTypeSerializer.STRING, frameTag}));
        }
        public System.String valuetype()
        {
            return ((System.String)APIEngine.RunMethod(this, "valuetype", new object[0]));
        }
        public Shape valuetype(System.String type)
        {
            return ((Shape)APIEngine.RunMethod(this, "valuetype", new object[]{PrimitiveDataTypeSerializer.STRING, type}));
        }
        public ShapeFeature feature(System.String tag)
        {
            return ((ShapeFeature)APIEngine.RunMethod(this, "feature", new object[]{PrimitiveDataTypeSerializer.STRING, tag}));
        }
        public System.String[] fieldVariable()
        {
            return ((System.String[])APIEngine.RunMethod(this, "fieldVariable", new object[0]));
        }
        public System.String elementSet()
        {
            return ((System.String)APIEngine.RunMethod(this, "elementSet", new object[0]));
        }
        public Shape elementSet(System.String expr)
        {
            return ((Shape)APIEngine.RunMethod(this, "elementSet", new object[]{PrimitiveDataTypeSerializer.STRING, expr}));
        }
        public LocalSelection slits()
        {
            // Returns a LocalSelection, while selection() below returns an XDLocalSelection, so
            // the two are not interchangeable casts.
            return ((LocalSelection)APIEngine.RunMethod(this, "slits", new object[0]));
        }
        public System.String upFlux()
        {
            return ((System.String)APIEngine.RunMethod(this, "upFlux", new object[0]));
        }
        public Shape upFlux(System.String fluxName)
        {
            return ((Shape)APIEngine.RunMethod(this, "upFlux", new object[]{PrimitiveDataTypeSerializer.STRING, fluxName}));
        }
        public System.String downFlux()
        {
            return ((System.String)APIEngine.RunMethod(this, "downFlux", new object[0]));
        }
        public Shape downFlux(System.String fluxName)
        {
            return ((Shape)APIEngine.RunMethod(this, "downFlux", new object[]{PrimitiveDataTypeSerializer.STRING, fluxName}));
        }
        /// <summary>
        /// Sends four entries, {STRINGMATRIX, domFlux, STRING, frameTag}. The jagged array goes as
        /// one entry and its shape is not checked here.
        /// </summary>
        public Shape domainFlux(System.String[][] domFlux, System.String frameTag)
        {
            return ((Shape)APIEngine.RunMethod(this, "domainFlux", new object[]{PrimitiveDataTypeSerializer.STRINGMATRIX, domFlux, PrimitiveDataTypeSerializer.STRING, frameTag}));
        }
        public bool smoothBoundaryFlux()
        {
            // Unboxing to bool throws NullReferenceException if the engine replies null, and
            // InvalidCastException if it replies with a boxed value of another type.
            return ((bool)APIEngine.RunMethod(this, "smoothBoundaryFlux", new object[0]));
        }
        public Shape smoothBoundaryFlux(bool smooth)
        {
            return ((Shape)APIEngine.RunMethod(this, "smoothBoundaryFlux", new object[]{PrimitiveDataTypeSerializer.BOOLEAN, smooth}));
        }
        public XDLocalSelection selection()
        {
            return ((XDLocalSelection)APIEngine.RunMethod(this, "selection", new object[0]));
        }
        /// <summary>
        /// Returns a ShapeFeature rather than a Shape, unlike the one-argument overloads above.
        /// </summary>
        public ShapeFeature create(System.String tag, System.String sfname)
        {
            return ((ShapeFeature)APIEngine.RunMethod(this, "create", new object[]{PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, sfname}));
        }
    }
}
